/*
 * Builds categories, products, news and common pages through AdminTests.Add, which returns the new
 * row id. It then fetches the xinya front pages and checks that the lists link to detail pages by
 * id and that the detail pages show the stored data. The last test follows the redirect of each
 * folder entry.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace welrevan.Tests
{
    /// <summary>
    /// xinya 前台页面,数据经后台添加
    /// </summary>
    public class FrontTests
    {
        const string front = "/xinya/aspx/";

        [Fact]
        public void HomeProductAndCategoryPagesLinkTogether()
        {
            Site.Db();
            Assert.Contains("<h1>首页</h1>", Site.Get(front + "xinyaindex.aspx"));
            int sort = AdminTests.Add("psort", "title", "灯具", "shorttitle", "灯具", "fromurl", "http://demo.example/");
            // thumpic holds comma-separated picture groups, each written as small|original|zoom.
            // The pushed entry checked below on the product page comes from the second group.
            int product = AdminTests.Add("p", "title", "台灯", "shorttitle", "台灯", "sort_id", sort.ToString(), "price", "10.5", "thumpic", "/a_s.jpg|/a.jpg|/a_z.jpg,/b_s.jpg|/b.jpg|/b_z.jpg");
            string list = Site.Get(front + "psort" + sort + ".aspx");
            Assert.Contains("<li><a href=\"p" + product + ".aspx\">台灯</a></li>", list);
            Assert.Contains("id=\"demopsort" + sort + "\"", list);
            string page = Site.Get(front + "p" + product + ".aspx");
            Assert.Contains("arrPic.push({ smallPic: \"/b_s.jpg\", originPic: \"/b.jpg\",zoomPic: \"/b_z.jpg\" });", page);
            // The stored price 10.5 is shown as 15.75, which is one and a half times the stored
            // price.
            Assert.Contains("￥15.75</font>", page);
            Assert.Contains("<span id=\"ip\"></span>", page);
            // With url=demo the page answers with the category's fromurl alone. An unknown id or
            // url name gives the error texts below.
            Assert.Equal("http://demo.example/", Site.Get(front + "xinyaindex.aspx?url=demo&table=psort&id=" + sort));
            Assert.Equal("错误的id", Site.Get(front + "xinyaindex.aspx?url=demo&table=psort&id=99999"));
            Assert.Contains("网址出错", Site.Get(front + "xinyaindex.aspx?url=zz&id=1"));
        }

        [Fact]
        public void NewsCategoryListsNewsAndNewsCountsHits()
        {
            int sort = AdminTests.Add("nsort", "title", "动态", "shorttitle", "动态", "template", "");
            // nsort_id is a comma-separated list, so the news item belongs to category 1 and to
            // the new category.
            int news = AdminTests.Add("n", "title", "开业", "shorttitle", "开业", "nsort_id", "1," + sort, "content", "<p>正文</p>");
            Assert.Contains("<li><a href=\"n" + news + ".aspx\">开业</a></li>", Site.Get(front + "nsort" + sort + ".aspx"));
            string first = Site.Get(front + "n" + news + ".aspx");
            Assert.Contains("<a href=\"nsort" + sort + ".aspx\">动态</a>", first);
            // Each view of a news page adds one to its hit count, so the first view shows 1 and
            // the second shows 2.
            Assert.Contains("<span class=\"hit\">1</span>", first);
            Assert.Contains("<span class=\"hit\">2</span>", Site.Get(front + "n" + news + ".aspx"));
            int notice = AdminTests.Add("common", "title", "公告", "shorttitle", "公告", "content", "<b>通知</b>");
            // Common content is written out as HTML, not encoded.
            Assert.Contains("<b>通知</b>", Site.Get(front + "common" + notice + ".aspx"));
        }

        [Fact]
        public void SiteRootAndPartEntriesSendTheBrowserToTheirPages()
        {
            Site.Db();
            foreach (string entry in new[] { "/", "/caiji/", "/user/", "/wuliu/", "/xinya/", "/count/", "/install/" })
            {
                var response = Site.Send(entry);
                // Site's client does not follow redirects, so the 302 and its Location can be
                // checked directly.
                Assert.Equal(System.Net.HttpStatusCode.Found, response.StatusCode);
                Assert.Equal(System.Net.HttpStatusCode.OK, Site.Send(response.Headers.Location.OriginalString).StatusCode);
            }
            Assert.Equal("/aspx/index.aspx", Site.Send("/").Headers.Location.OriginalString);
        }
    }
}
