/*
 * Exercises the logistics pages under /wuliu, the download counter under /count/countclient and
 * the collector pages under /caiji. The tests post forms and read both the HTML answers and the
 * database through Site.Value. Rows are told apart by a random mark, by max(id) or by the row just
 * inserted, so the tests can run against a database that already holds rows.
 */
using System;
using System.Net;
using Xunit;

namespace welrevan.Tests
{
    /// <summary>
    /// 物流、下载统计和采集
    /// </summary>
    public class PartsTests
    {
        const string wuliu = "/wuliu/aspx/utils.aspx";

        [Fact]
        public void WuliuAddsListsSearchesAndShowsDetails()
        {
            Site.Db();
            // The random six-character mark makes the search below match only the sixteen rows
            // added in this run.
            string mark = "线路" + Guid.NewGuid().ToString("N").Substring(0, 6);
            for (int i = 0; i < 16; i++)
                Assert.StartsWith("OK", Site.Post(wuliu + "?optype=add", "chufa", "临沂", "zhida", "杭州 " + mark, "gongsi", "公司" + i, "content", "说明"));
            string rows = Site.Value("select count(id) from [info]");
            // An empty destination is rejected with an error page, and no row is written.
            Assert.StartsWith("提交表单错误<!--", Site.Post(wuliu + "?optype=add", "chufa", "临沂", "zhida", "", "gongsi", "x", "content", "y"));
            Assert.Equal(rows, Site.Value("select count(id) from [info]"));
            string s = System.Web.HttpUtility.UrlEncode(mark);
            string first = Site.Get(wuliu + "?optype=index&s=" + s);
            // Sixteen rows fill two pages, and page 2 holds 公司0, the first row added, so the list
            // shows the newest rows first.
            Assert.Contains("共16条 1/2页", first);
            Assert.Contains("href=\"utils.aspx?optype=index&s=" + s + "&page=2\"", first);
            Assert.Contains("<td>公司0</td>", Site.Get(wuliu + "?optype=index&s=" + s + "&page=2"));
            string id = Site.Value("select max(id) from [info]");
            string details = Site.Get(wuliu + "?optype=details&id=" + id);
            Assert.Contains("<p>公司:公司15</p>", details);
            // The details page is reached without a search term, so its search box is empty.
            Assert.Contains("name=\"s\" value=\"\"", details);
            Assert.Contains("optype=place", Site.Get(wuliu + "?optype=right"));
        }

        [Fact]
        public void WuliuPlacesTablesAutocompleteAndOutsearch()
        {
            var ld = Site.Db();
            // A place is inserted directly with a negative ordernum, and the place list still
            // includes it.
            ld.Operate(System.Data.CommandType.Text, "insert into [place](title,ordernum) values('兰山',-5)", null);
            Assert.Contains("|兰山", Site.Get(wuliu + "?optype=place"));
            Assert.StartsWith("OK", Site.Post(wuliu + "?optype=add", "chufa", "临沂", "zhida", "杭州 苏州 温州", "gongsi", "x", "content", "y"));
            Assert.StartsWith("OK<br>", Site.Get(wuliu + "?optype=edittable"));
            // Each of the three space-separated destinations gets an entry in place_id, here
            // empty, with the entries joined by commas.
            Assert.Equal(",,", Site.Value("select place_id from [info] where id=(select max(id) from [info])"));
            Assert.StartsWith("写入成功", Site.Get(wuliu + "?optype=insertautocomplete"));
            // The pinyin column holds the full pinyin in capitals, then a comma, then the
            // initials.
            Assert.Equal("WENZHOU,WZ", Site.Value("select pinyin from [autocomplete] where title='温州'"));
            Assert.True(int.Parse(Site.Value("select counts from [autocomplete] where title='杭州'")) > 1);
            //访客的地址 127.0.0.1 在 IP 库里是苏州
            string count = Site.Value("select count(id) from [info] where zhida like '%苏州%'");
            Assert.Contains("苏州共有<a href=", Site.Get(wuliu + "?optype=outsearch"));
            Assert.Contains(">" + count + "家物流</a>", Site.Get(wuliu + "?optype=outsearch"));
        }

        [Fact]
        public void CountInstallsCountsAndMessages()
        {
            var ld = Site.Db();
            // The parameters carry an apostrophe and a backslash, which the count script must
            // escape.
            ld.Operate(System.Data.CommandType.Text, "insert into [sort](title,url) values(@p0,@p1)", null, @"It's C:\soft", "http://soft.example/a.zip");
            string id = Site.Value("select max(id) from [sort]");
            string page = "/count/countclient/utils.aspx?id=" + id + "&optype=";
            Site.Get(page + "install", "http://client.example/a");
            Site.Get(page + "install", "http://client.example/a");
            // Each install request raises counts by one and adds an installinfo row with the
            // referer as host and the caller's address as ip.
            Assert.Equal("2", Site.Value("select counts from [sort] where id=" + id));
            Assert.Equal("2", Site.Value("select count(0) from [installinfo] where ip='127.0.0.1' and host='http://client.example/a' and sort_id=" + id));
            Assert.Equal(@"document.writeln('&nbsp;&nbsp;\u003ca href=\""http://soft.example/a.zip\"" target=\""_blank\""\u003eIt\u0027s C:\\soft\u003c/a\u003e 已下载 \u003cb\u003e2\u003c/b\u003e 次');", Site.Get(page + "count", "http://client.example/a"));
            Assert.Equal("1", Site.Value("select count(0) from [countinfo] where sort_id=" + id));
            string message = Site.Get(page + "message", "http://client.example/it's");
            Assert.Contains("感谢您安装本软件", message);
            Assert.EndsWith(@"window.location.href = ""http://client.example/it\\u0027s/install"";}',5000);", message);
            // Without a referer the counter redirects instead of counting.
            Assert.Equal(HttpStatusCode.Found, Site.Send(page + "count").StatusCode);
        }

        [Fact]
        public void CollectorRecordsAndListsTasks()
        {
            // @@@key@@@, @@@page@@@ and @@@province@@@ mark where the task's search values go.
            string url = "http://search.china.alibaba.com/selloffer/k----@@@key@@@---_p----@@@page@@@---_province----@@@province@@@---_n-y.html";
            Assert.Contains("function addtask()", Site.Get("/caiji/alibabazh/utils.aspx"));
            Assert.Equal("OK", Site.Post("/caiji/alibabazh/add.aspx", "url", url, "key", "手机", "province", "山东"));
            Assert.Equal("OK", Site.Post("/caiji/alibabazh/add.aspx", "url", url.Replace("selloffer", "company"), "key", "茶叶", "province", "江苏,浙江,上海"));
            // The same url, key and province a second time is refused as a duplicate.
            Assert.Equal("已存在此采集任务", Site.Post("/caiji/alibabazh/add.aspx", "url", url, "key", "手机", "province", "山东"));
            Assert.Equal("必须输入要搜索的内容", Site.Post("/caiji/alibabazh/add.aspx", "url", url, "key", "", "province", ""));
            string page = Site.Get("/caiji/alibabazh/utils.aspx");
            // In the listed url, the key and province markers and their surrounding dashes are
            // replaced by the URL-encoded values. The page marker stays in place.
            Assert.Contains("<td>http://search.china.alibaba.com/selloffer/k-%e6%89%8b%e6%9c%ba_p----@@@page@@@---_province-%e5%b1%b1%e4%b8%9c_n-y.html</td><td>手机</td><td>山东</td>", page);
            Assert.Contains("<td>茶叶</td><td>江苏,浙江,上海</td>", page);
        }
    }
}
