/*
 * Drives the installer page through its optype steps and checks what it writes into web.config and
 * App_Data/xinya.xml. Every test that changes these files reads them first and writes them back in
 * finally, so later tests see the original settings. The first test runs the steps in order:
 * connection string, site config, table creation, host forwarding and the last step. After the
 * last step every step only returns the locked page. The other tests cover the hosttran list of
 * host|folder entries: its format checks, its encrypted form when isencrypt is 1, and requests
 * routed by the Host header.
 */
using System.IO;
using System.Linq;
using welrevan.Common;
using Xunit;

namespace welrevan.Tests
{
    /// <summary>
    /// 安装程序
    /// </summary>
    public class InstallTests
    {
        const string page = "/install/installaspx/utils.aspx";

        [Fact]
        public void InstallerGoesThroughItsStepsAndLocks()
        {
            string webconfig = File.ReadAllText(Site.File("web.config")), xml = File.ReadAllText(Site.File("App_Data/xinya.xml"));
            try
            {
                Assert.Contains("optype=webconfig&amp;edittype=all&amp;ac=c", Site.Get(page));
                Assert.Equal("WRONG", Site.Get(page + "?optype=nosuch"));
                string connstr = "server=127.0.0.1,14330;database=taldafen_test;user id=sa;password=sa;";
                Assert.Equal("OK", Site.Post(page + "?optype=webconfig&edittype=all&ac=c", "connstr", connstr));
                Assert.Equal("OK", Site.Post(page + "?optype=config", "webtitle", "新网站"));
                Assert.Contains("<webtitle>新网站</webtitle>", File.ReadAllText(Site.File("App_Data/xinya.xml")));
                // The tables already exist from Site.Db, so the count is the full 13 and
                // createtable answers with the database's already-exists error.
                Assert.Equal(13, Site.Db().getTables().Length);
                Assert.Contains("already exists", Site.Get(page + "?optype=createtable"));
                Assert.Contains("optype=settran", Site.Get(page + "?optype=hosttran"));
                Assert.Equal("OK", Site.Post(page + "?optype=settran&ac=c", "hosttran", "news|xinya/aspx", "edittype", "add"));
                // Forwarding entries are stored comma-separated in one value. Adding an entry
                // appends it after the existing down entry, and deleting it leaves the down entry
                // alone.
                Assert.Contains("down|count/countclient,news|xinya/aspx\"", File.ReadAllText(Site.File("web.config")));
                Assert.Equal("OK", Site.Post(page + "?optype=settran&ac=c", "hosttran", "news|xinya/aspx", "edittype", "del"));
                Assert.Contains("\"down|count/countclient\"", File.ReadAllText(Site.File("web.config")));
                Assert.Equal("OK", Site.Post(page + "?optype=laststep"));
                string locked = Site.Get(page);
                Assert.Contains("<div class=\"inner\">!!!本系统已经安装过", locked);
                // After the last step any optype, even one that would change the database, returns
                // the same locked page.
                Assert.Equal(locked, Site.Get(page + "?optype=createtable"));
                //安装以后,改设置的各步也只回锁定页面,文件不变
                string installed = File.ReadAllText(Site.File("web.config"));
                Assert.Equal(locked, Site.Post(page + "?optype=webconfig&edittype=all&ac=c", "connstr", "server=changed"));
                Assert.Equal(locked, Site.Post(page + "?optype=config", "webtitle", "再改"));
                Assert.Equal(locked, Site.Post(page + "?optype=settran&ac=c", "hosttran", "news|xinya/aspx", "edittype", "add"));
                Assert.Equal(installed, File.ReadAllText(Site.File("web.config")));
                Assert.Contains("<webtitle>新网站</webtitle>", File.ReadAllText(Site.File("App_Data/xinya.xml")));
            }
            finally
            {
                // Removes the file left in the site folder and restores both config files, even
                // when an assertion fails.
                File.Delete(Site.File("taldafen.com.aspx"));
                File.WriteAllText(Site.File("web.config"), webconfig);
                File.WriteAllText(Site.File("App_Data/xinya.xml"), xml);
            }
        }

        [Fact]
        public void ForwardedHostsAreServedFromTheirTargetFolders()
        {
            string webconfig = File.ReadAllText(Site.File("web.config"));
            try
            {
                var ld = Site.Db();
                // Turning isencrypt on shows that forwarding still works when the stored list is
                // encrypted.
                File.WriteAllText(Site.File("web.config"), webconfig.Replace("name=\"isencrypt\" connectionString=\"0\"", "name=\"isencrypt\" connectionString=\"1\""));
                Assert.Equal("OK", Site.Post(page + "?optype=settran&ac=c", "hosttran", "xinya|xinya/aspx", "edittype", "add"));
                // A Host header that starts with the forwarded name makes the root serve the home
                // page from xinya/aspx instead of redirecting.
                Assert.Contains("<h1>首页</h1>", Site.Send("/", null, null, "xinya.example.com").Content.ReadAsStringAsync().Result);
                ld.Operate(System.Data.CommandType.Text, "insert into [sort](title,url) values('转发','http://soft.example/b.zip')", null);
                // The down entry already in web.config sends this host's utils.aspx to
                // count/countclient, which needs a referer and returns its count script.
                string count = Site.Send("/utils.aspx?optype=count&id=" + Site.Value("select max(id) from [sort]"), null, "http://client.example/", "down.example.com").Content.ReadAsStringAsync().Result;
                Assert.StartsWith(@"document.writeln('&nbsp;&nbsp;\u003ca href=\""http://soft.example/b.zip\""", count);
            }
            finally
            {
                File.WriteAllText(Site.File("web.config"), webconfig);
            }
        }

        [Fact]
        public void SetTranChecksFormatDuplicatesAndEncrypts()
        {
            string webconfig = File.ReadAllText(Site.File("web.config"));
            try
            {
                // An entry must have exactly one '|', separating a host name from a folder.
                Assert.Equal("转发格式错误", Site.Post(page + "?optype=settran&ac=c", "hosttran", "a|b|c", "edittype", "add"));
                Assert.Equal("已存在要转发的设置:'down|count/countclient'", Site.Post(page + "?optype=settran&ac=c", "hosttran", "down|count/countclient", "edittype", "add"));
                // A host name that is already in the list is refused, even with another folder.
                Assert.Equal("已存在要转发的域名'down'", Site.Post(page + "?optype=settran&ac=c", "hosttran", "down|other", "edittype", "add"));
                Assert.Equal("要删除的转发设置'x|y'不存在", Site.Post(page + "?optype=settran&ac=c", "hosttran", "x|y", "edittype", "del"));
                File.WriteAllText(Site.File("web.config"), webconfig.Replace("name=\"isencrypt\" connectionString=\"0\"", "name=\"isencrypt\" connectionString=\"1\""));
                Assert.Equal("OK", Site.Post(page + "?optype=settran&ac=c", "hosttran", "xinya|x", "edittype", "add"));
                // With isencrypt set to 1, the whole list is stored encrypted with format.Encrypt,
                // keyed by a 16-character MD5 from format.Md5.
                Assert.Contains("\"" + format.Encrypt("down|count/countclient,xinya|x", format.Md5("taldafen", 16)) + "\"", File.ReadAllText(Site.File("web.config")));
                // The index page reads the encrypted list and builds a link to the forwarded host
                // from the request's host name.
                Assert.Contains("href=\"http://xinya.0.0.1\"", Site.Get("/aspx/index.aspx"));
            }
            finally
            {
                File.WriteAllText(Site.File("web.config"), webconfig);
            }
        }
    }
}
