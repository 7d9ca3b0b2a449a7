/*
 * Prepares a listing page. It checks the url query value against UI.utils, then replaces url with
 * a JavaScript snippet of page variables for the markup and sets an uploadpath cookie. An unknown
 * url raises an exception.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using welrevan.UI;
using welrevan.Common;
namespace welrevan._TALDAFEN.user.xinya.userxinyaindex
{
    public class list : System.Web.UI.Page
    {
        protected string url;
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected void Page_Load(object sender, EventArgs e)
        {
            url = Request.QueryString["url"];
            UI.utils classinstance = new UI.utils();
            string tableName = classinstance.tableName(url);
            if (tableName != null)
            {
                string urlTemp = "";
                if (Request.QueryString["id"] != null)
                {
                    // The id is JavaScript-escaped and given a trailing dash, e.g. 12 becomes 12-.
                    urlTemp = HttpUtility.JavaScriptStringEncode(Request.QueryString["id"]) + "-";
                }
                string page = "1";
                int number;
                // Only an integer page is accepted: 07 yields 7, while abc or a missing value
                // keeps 1.
                if (int.TryParse(Request.QueryString["page"], out number)) page = number.ToString();//页码只取数字
                this.url = "\r\nvar url='" + url + "';"
                                         + "var urlTemp='" + urlTemp + "';"
                                         + "var page=" + page + ";"
                                         + "var ext='" + classinstance.dicConfig["ext"] + "';"
                                         + "var includepath='" + classinstance.dicConfig["includepath"] + "';";
                HttpCookie cookies = new HttpCookie("uploadpath");
                // Keeps the last folder name of realpath after dropping its final character, e.g.
                // /site/upload/ gives upload; realpath must not be empty.
                string realpath =format.realpath;
                realpath = realpath.Substring(0, realpath.Length - 1);
                realpath = realpath.Substring(realpath.LastIndexOf("/") + 1);
                cookies.Value = realpath;
                // 1000 hours is about 41.7 days from now.
                cookies.Expires = DateTime.Now.AddHours(1000d);
                Response.Cookies.Add(cookies);
            }
            else throw new Exception("网址错误");
        }
        private void test(string str)
        {
            Response.Write(str);
            Response.End();
        }
    }
}
