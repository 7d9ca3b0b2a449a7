/*
 * Serves the download counter script for pages that refer to a sort row by id, using the referring
 * page as the host. install adds one to the row's counts and logs an installinfo row. count logs a
 * countinfo row and returns a document.writeln script built from the count template. message
 * returns the message template script plus a redirect to the referer's install path after five
 * seconds. Each answer ends the response through done, any other optype writes nothing, and a
 * request without a referer is redirected away.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using welrevan.iofso;
using System.Collections.Generic;

namespace welrevan._TALDAFEN.count.countclient
{
    public class utils : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.UrlReferrer != null)
            {
                // The full referer URL is stored in the info tables and, for message, is used as
                // the base of the redirect.
                string host = Request.UrlReferrer.ToString();
                string type = Request.QueryString["optype"];
                string sortid = Request.QueryString["id"];
                UI.utils u = new UI.utils();
                if (type == "install")
                {
                    u.ld.Operate(CommandType.Text, "update [sort] set counts=counts+1 where id=" + sqlId(sortid), null);
                    // optype is install here, so the table is installinfo. Apostrophes in the host
                    // are doubled for the SQL literal.
                    string sqlstr = "insert into [" + type + "info](sort_id,host,ip) values(" + sqlId(sortid) + ",'" + host.Replace("'", "''") + "','" + Request.UserHostAddress + "')";
                    u.ld.Operate(CommandType.Text, sqlstr, null);
                    done("");
                }
                else if (type == "count")
                {
                    string sqlstr = "insert into [" + type + "info](sort_id,host,ip) values(" + sqlId(sortid) + ",'" + host.Replace("'", "''") + "','" + Request.UserHostAddress + "')";
                    u.ld.Operate(CommandType.Text, sqlstr, null);
                    string mark = iofso.utils.ReadFile(Server.MapPath("/count/templates/default/template/" + type + ".htm.aspx"), "utf-8");
                    Dictionary<string, string> dic = u.dicColNameRows("select counts,url,title from [sort] where id=" + sqlId(sortid));
                    mark = mark.Replace("---$$$url$$$---", dic["url"]);
                    mark = mark.Replace("---$$$banben$$$---", dic["title"]);
                    mark = mark.Replace("---$$$counts$$$---", dic["counts"]);
                    // Line breaks are dropped so the template is written as one line.
                    mark = mark.Replace("\r\n", "");
                    done(document(mark));
                }
                else if (type == "message")
                {
                    string mark = iofso.utils.ReadFile(Server.MapPath("/count/templates/default/template/" + type + ".htm.aspx"), "utf-8");
                    mark = mark.Replace("\r\n", "");
                    mark = document(mark);
                    //网址在双引号字符串里,这个字符串又在setTimeout的单引号字符串里,所以编码两次
                    string url = HttpUtility.JavaScriptStringEncode(HttpUtility.JavaScriptStringEncode(host));
                    mark = mark +
                        "setTimeout('new function(){window.location.href = \"" + url + "/install\";}',5000);";
                    done(mark);
                }
            }
            else
            {
                Response.Redirect("http://www.portal.example");
            }
        }
        /// <summary>
        /// Anything that is not a whole number becomes 0, so only a number reaches the SQL. For
        /// example, "12a" gives "0" while " 7" gives "7".
        /// </summary>
        private static string sqlId(string value)
        {
            long number;
            return long.TryParse(value, out number) ? number.ToString() : "0";
        }
        private string document(string instr)
        {
            // Encoding escapes quotes, backslashes and angle brackets, so the template fits inside
            // the single-quoted writeln argument.
            instr = HttpUtility.JavaScriptStringEncode(instr);
            return "document.writeln('&nbsp;&nbsp;" + instr + "');";
        }
        private void done(string str)
        {
            Response.Write(str);
            // Response.End stops the page, so nothing after done runs.
            Response.End();
        }
    }
}
