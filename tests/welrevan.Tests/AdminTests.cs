/*
 * Drives the admin pages over HTTP through Site and checks the results both in the returned HTML
 * and in the database. Add posts one record and returns its id, and the tests build parent and
 * child categories and news on top of it. Each test makes its names unique or counts only rows it
 * created, so leftovers from earlier runs do not break the assertions. The upload tests send a
 * fixed small GIF under several file names and then check the stored files.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace welrevan.Tests
{
    /// <summary>
    /// 内容管理、图片上传和新闻分类路径
    /// </summary>
    public class AdminTests
    {
        const string admin = "/user/xinya/userxinyaindex/";

        /// <summary>
        /// The new id is read back as max(id) of the table, so this relies on the posted row being
        /// the newest one. The url p maps to table product and n to news; every other url is used
        /// as the table name itself.
        /// </summary>
        public static int Add(string url, params string[] pairs)
        {
            Site.Db();
            Assert.Equal("OK", Site.Post(admin + "submit/" + url + ".aspx", pairs));
            return int.Parse(Site.Value("select max(id) from [" + (url == "p" ? "product" : url == "n" ? "news" : url) + "]"));
        }

        [Fact]
        public void AdminAddsEditsListsAndDeletesEveryTable()
        {
            Site.Db();
            foreach (string url in new[] { "p", "psort", "n", "nsort", "common", "lang" })
            {
                string name = "管理" + url + Guid.NewGuid().ToString("N").Substring(0, 6);
                Assert.Contains("name=\"shorttitle\"", Site.Get(admin + "utils.aspx?optype=showedit&url=" + url));
                // News rows need an nsort_id, while the other tables get ishide instead. Both are
                // set to 0, with ordernum -1.
                int id = Add(url, "title", name, "shorttitle", name, "ordernum", "-1", url == "n" ? "nsort_id" : "ishide", "0");
                Assert.Contains("value=\"" + name + "\"", Site.Get(admin + "utils.aspx?optype=showedit&url=" + url + "&id=" + id));
                // The edit adds <改>, and the list check below expects it HTML-escaped as
                // &lt;改&gt;.
                Assert.Equal("OK", Site.Post(admin + "submit/" + url + "/" + id + ".aspx", "shorttitle", name + "<改>", "title", name + "<改>"));
                Assert.Contains(name + "&lt;改&gt;", Site.Get(admin + "utils.aspx?optype=showcontent&url=" + url));
                Assert.Contains("id=\"" + url + id + "del\"", Site.Get(admin + "utils.aspx?optype=showcontent&url=" + url));
                Assert.Equal("OK", Site.Get(admin + "utils.aspx?optype=del&url=" + url + "&id=" + id));
                Assert.DoesNotContain(name, Site.Get(admin + "utils.aspx?optype=showcontent&url=" + url));
            }
        }

        [Fact]
        public void TopCategoriesListWithEmptyIdAndEmptyNumbersAreZero()
        {
            foreach (string url in new[] { "psort", "nsort" })
            {
                string name = "顶级" + Guid.NewGuid().ToString("N").Substring(0, 6);
                // ordernum is posted empty, and the row must come back with 0 in it. The parent
                // field is fatherid for psort and nfatherid for nsort.
                int id = Add(url, "title", name, "shorttitle", name, url == "psort" ? "fatherid" : "nfatherid", "0", "ordernum", "");
                Assert.Equal("0", Site.Value("select ordernum from [" + url + "] where id=" + id));
                // An empty id with page=1 must list the top-level categories.
                Assert.Contains(name, Site.Get(admin + "utils.aspx?optype=showcontent&url=" + url + "&id=&page=1"));
            }
            // Every /images/ source referenced by the product edit page must load with status 200.
            foreach (Match image in Regex.Matches(Site.Get(admin + "utils.aspx?optype=showedit&url=p"), "src=\"(/images/[^\"]+)\""))
                Assert.Equal(200, (int)Site.Send(image.Groups[1].Value).StatusCode);
        }

        [Fact]
        public void AdminListPagesByFifteenAndLinksReachTheList()
        {
            int sort = Add("psort", "title", "翻页", "shorttitle", "翻页", "fatherid", "0");
            // With 16 children and 15 rows per page, page 1 shows 15 rows and page 2 shows 1.
            for (int i = 0; i < 16; i++) Add("psort", "title", "子" + i, "shorttitle", "子" + i, "fatherid", sort.ToString(), "ordernum", i.ToString());
            string first = Site.Get(admin + "utils.aspx?optype=showcontent&url=psort&id=" + sort + "&page=1");
            Assert.Equal(15, Regex.Matches(first, "<td>翻页</td>").Count);
            Assert.Contains("<a href=\"psort" + sort + "-2.aspx\">2</a>", first);
            Assert.Equal(1, Regex.Matches(Site.Get(admin + "utils.aspx?optype=showcontent&url=psort&id=" + sort + "&page=2"), "<td>翻页</td>").Count);
            Assert.Contains("var url='psort';var urlTemp='" + sort + "-';var page=2;", Site.Get(admin + "psort" + sort + "-2.aspx"));
            Assert.Contains("var urlTemp='it\\u0027s-';var page=1;", Site.Get(admin + "list.aspx?url=psort&id=it's&page=x"));
            Assert.Contains("<a href=\"psort" + sort + "-1.aspx\">翻页</a>", Site.Get(admin + "utils.aspx?optype=showcontent&url=psort"));
        }

        /// <summary>
        /// fields alternate name and value. Every comma-separated file name gets the same GIF
        /// bytes, even one ending in .png or .exe.
        /// </summary>
        static HttpContent Image(string name, params string[] fields)
        {
            var form = new MultipartFormDataContent();
            for (int i = 0; i < fields.Length; i += 2) form.Add(new StringContent(fields[i + 1]), fields[i]);
            foreach (string file in name.Split(','))
                form.Add(new ByteArrayContent(Convert.FromBase64String("R0lGODlhAgACAIAAAP8AAP///ywAAAAAAgACAAACAoRRADs=")), file, file);
            return form;
        }

        [Fact]
        public void UploadSavesImagesAndRefusesOtherTypes()
        {
            string result = Site.Send("/indexaspx/upload.aspx", Image("a.gif,b.png", "typehidden", "icon", "uploadpath", "t")).Content.ReadAsStringAsync().Result;
            Assert.StartsWith("OK/upload/t/", result);
            // After the leading OK is cut off, commas and bars both separate addresses. The two
            // uploaded files must yield six addresses in all, and each one must load.
            string[] urls = result.Substring(2).Replace(',', '|').Split('|');
            Assert.Equal(6, urls.Length);
            foreach (string url in urls) Assert.Equal(200, (int)Site.Send(url).StatusCode);
            // A refused type still answers with OK followed by the message.
            Assert.Equal("OK不允许上传.exe类型的文件", Site.Send("/indexaspx/upload.aspx", Image("a.exe")).Content.ReadAsStringAsync().Result);
            string script = Site.Send("/indexaspx/file.aspx", Image("b.gif")).Content.ReadAsStringAsync().Result;
            // file.aspx answers with a script, and the small image path it loads must exist on
            // disk.
            string small = Regex.Match(script, "LoadIMG\\('([^']+_s\\.jpg)'\\)").Groups[1].Value;
            Assert.True(File.Exists(Site.File(small.TrimStart('/'))));
        }

        [Fact]
        public void UpdateTableRewritesNewsToFullCategoryPath()
        {
            int top = Add("nsort", "title", "顶级", "shorttitle", "顶级", "nfatherid", "0");
            int child = Add("nsort", "title", "下级", "shorttitle", "下级", "nfatherid", top.ToString());
            int news = Add("n", "title", "路径", "shorttitle", "路径", "nsort_id", child.ToString());
            Add("n", "title", "其他", "shorttitle", "其他", "nsort_id", top.ToString());
            string html = Site.Get("/xinya/admin/aspx/updatetable.aspx");
            Assert.Contains("<option value=\"" + child + "\">", html);
            string result = Site.PostBack("/xinya/admin/aspx/updatetable.aspx", html, "ddlUp", child.ToString(), "Button1", "改为完整分类路径");
            Assert.StartsWith("OK", result);
            // After the postback, the news row in the child category holds the full path
            // top,child.
            Assert.Equal(top + "," + child, Site.Value("select nsort_id from [news] where id=" + news));
            //回发后每个值只列一次;已是完整路径的值再改一次不变
            Assert.Single(Regex.Matches(result, "value=\"" + top + "\">"));
            html = Site.Get("/xinya/admin/aspx/updatetable.aspx");
            // A second run on the value that is already the full path must leave the row
            // unchanged.
            Assert.StartsWith("OK", Site.PostBack("/xinya/admin/aspx/updatetable.aspx", html, "ddlUp", top + "," + child, "Button1", "改为完整分类路径"));
            Assert.Equal(top + "," + child, Site.Value("select nsort_id from [news] where id=" + news));
        }
    }
}
