/*
 * Checks the portal, the visitor-region page, the encrypt, decrypt and MD5 tools, and the pages
 * that edit web.config and the wuliu XML. Each test that writes a file saves its text first and
 * restores it in finally, so later tests see the original settings even when an assertion fails.
 * Form postbacks go through Site.PostBack with the page's own HTML, and results are read back from
 * the page's textarea or labels.
 */
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using welrevan.Common;
using Xunit;

namespace welrevan.Tests
{
    /// <summary>
    /// 门户、访客地区、加密解密和设置编辑
    /// </summary>
    public class CommonTests
    {
        [Fact]
        public void PortalLinksFollowHostTranList()
        {
            string webconfig = File.ReadAllText(Site.File("web.config"));
            try
            {
                Assert.Equal("OK", Site.Post("/install/installaspx/utils.aspx?optype=settran&ac=c", "hosttran", "wuliu|wuliu/aspx", "edittype", "add"));
                string html = Site.Get("/aspx/index.aspx");
                // The sub-site named in the host list must be linked by host name, while caiji,
                // which is not in the list, stays a path under Site.Url.
                Assert.Contains("href=\"http://wuliu.0.0.1\"", html);
                Assert.Contains("href=\"" + Site.Url + "/caiji\"", html);
            }
            finally
            {
                File.WriteAllText(Site.File("web.config"), webconfig);
            }
        }

        [Fact]
        public void PlainPagesOpen()
        {
            foreach (string page in new[] { "/indexaspx/index.aspx", "/user/aspx/common.aspx", "/user/aspx/soft.aspx", "/user/aspx/xinya.aspx", "/caiji/alibabazh/caiji.aspx", "/caiji/aspx/index.aspx" })
                Assert.Contains("<form method=\"post\"", Site.Get(page));
        }

        [Fact]
        public void IpPageGivesProvinceCityAndDistrict()
        {
            // Ids 0, 1 and 2 select province, city and district, in that order.
            Assert.Equal("江苏", Site.Get("/aspx/ip.aspx?id=0"));
            Assert.Equal("苏州", Site.Get("/aspx/ip.aspx?id=1"));
            Assert.Equal("吴中", Site.Get("/aspx/ip.aspx?id=2"));
        }

        static string Result(string html)
        {
            // Takes the first textarea's text and decodes the HTML entities in it, giving an empty
            // string when there is no textarea.
            return System.Net.WebUtility.HtmlDecode(Regex.Match(html, "<textarea[^>]*>\\s*([^<]*)</textarea>").Groups[1].Value);
        }

        [Fact]
        public void EncDecRoundTripsAndGivesBothMd5()
        {
            string page = Site.Get("/indexaspx/encdec.aspx");
            string encrypted = Site.PostBack("/indexaspx/encdec.aspx", page, "txtResult", "中文 text", "btnEnc", "加密");
            Assert.Equal(format.Encrypt("中文 text"), Result(encrypted));
            Assert.Equal("中文 text", Result(Site.PostBack("/indexaspx/encdec.aspx", encrypted, "txtResult", Result(encrypted), "btnDec", "解密")));
            // The MD5 of abc is 900150983cd24fb0d6963f7d28e17f72; the 16-character form is
            // characters 9 to 24 of it, 3cd24fb0d6963f7d.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Result(Site.PostBack("/indexaspx/encdec.aspx", page, "txtResult", "abc", "btnMd5", "MD5(32位)")));
            Assert.Equal("3cd24fb0d6963f7d", Result(Site.PostBack("/indexaspx/encdec.aspx", page, "txtResult", "abc", "btnMd516", "MD5(16位)")));
        }

        [Fact]
        public void UserUtilsEncryptsAndShowsMimeType()
        {
            string page = Site.Get("/user/common/utils.aspx");
            string encrypted = Site.PostBack("/user/common/utils.aspx", page, "txtInPut", "abc", "btnEncry", "加密");
            Assert.Contains("id=\"lblShow\">" + format.Encrypt("abc") + "<", encrypted);
            var form = new MultipartFormDataContent();
            // The page's hidden inputs are copied into the multipart form, so the upload posts
            // back as the page itself would.
            foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form.Add(new StringContent(m.Groups[2].Value), m.Groups[1].Value);
            var file = new ByteArrayContent(new byte[] { 1, 2, 3 });
            file.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/pdf");
            form.Add(file, "fupCheck", "a.pdf");
            form.Add(new StringContent("查看文件类型"), "btnDoUpload");
            Assert.Contains("id=\"lblMime\">application/pdf<", Site.Send("/user/common/utils.aspx", form).Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void DecryptOfForeignTextGivesItBack()
        {
            Assert.Equal("", format.Decrypt(""));
            // Text that is not valid ciphertext comes back unchanged, and decrypting with the
            // wrong key must not give the plaintext.
            Assert.Equal("not hex!", format.Decrypt("not hex!"));
            Assert.Equal("abc", format.Decrypt(format.Encrypt("abc", "k"), "k"));
            Assert.NotEqual("abc", format.Decrypt(format.Encrypt("abc", "k"), "other"));
        }

        [Fact]
        public void WebConfigPageEncryptsValuesAndKeepsProtectedKeysPlain()
        {
            string file = Site.File("count/web.config"), saved = File.ReadAllText(file);
            try
            {
                // With isencrypt set to 1, the other values are stored encrypted, using the
                // 16-character MD5 of encryptstring as the key, while isencrypt itself stays
                // plain.
                Assert.Equal("OK", Site.Post("/indexaspx/webconfig.aspx?optype=webconfig&path=count&edittype=all&ac=c", "isencrypt", "1", "encryptstring", "key1", "secret", "abc"));
                string text = File.ReadAllText(file);
                Assert.Contains("name=\"isencrypt\" connectionString=\"1\"", text);
                Assert.Contains("name=\"secret\" connectionString=\"" + format.Encrypt("abc", format.Md5("key1", 16)) + "\"", text);
                // The plain edit type with ac=a adds an ordinary appSettings entry, unencrypted.
                Assert.Equal("OK", Site.Post("/indexaspx/webconfig.aspx?optype=webconfig&path=count&edittype=plain&ac=a", "plain", "v"));
                Assert.Contains("<add key=\"plain\" value=\"v\" />", File.ReadAllText(file));
            }
            finally
            {
                File.WriteAllText(file, saved);
            }
        }

        [Fact]
        public void WuliuWebConfigPageSetsConfigXml()
        {
            Site.Db();
            string file = Site.File("App_Data/wuliu.xml"), saved = File.ReadAllText(file);
            try
            {
                Assert.Equal("OK", Site.Post("/wuliu/aspx/webconfig.aspx?optype=config&path=wuliu", "webtitle", "<线路>"));
                // The title is stored escaped twice in the file, yet the page must show it as raw
                // <线路> inside the heading.
                Assert.Contains("<webtitle>&amp;lt;线路&amp;gt;</webtitle>", File.ReadAllText(file));
                Assert.Contains("<h1><a href=\"utils.aspx?optype=index\"><线路></a></h1>", Site.Get("/wuliu/aspx/utils.aspx?optype=index"));
            }
            finally
            {
                File.WriteAllText(file, saved);
            }
        }
    }
}
