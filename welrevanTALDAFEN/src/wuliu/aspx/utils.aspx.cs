/*
 * Serves a listing site's pages and maintenance requests, chosen by optype. The index and details
 * branches fill a theme template with ---$$$key$$$--- values from UI.wuliu.utils.dicConfig, and
 * right does the same without expanding includes. The place, right and outsearch branches write
 * raw text and end the response. The add branch inserts a posted record, while edittable and
 * insertautocomplete are bulk passes over the info table. Branches that don't end the response
 * fall through to the end, where str, followed by a generated-at comment, replaces every page
 * control as a single Literal. str starts as WRONG, which is what an unknown optype receives.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
namespace welrevan._TALDAFEN.wuliu.aspx
{
    public class utils : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string optype = Request.QueryString["optype"];
            UI.wuliu.utils classinstance = new UI.wuliu.utils();

            string str = "WRONG";

            //*******以下是共用生成页面********//
            string includepath = classinstance.dicConfig["includepath"];
            string thems = classinstance.dicConfig["thems"];
            // Templates live under includepath/templates/<thems>/templates/, mapped to disk.
            string path = includepath + "templates/" + thems + "/templates/";
            path = Server.MapPath(path);

            if (optype == "index")
            {
                string s = "";
                if (Request.QueryString["s"] != null)
                {
                    s = Request.QueryString["s"].Trim();
                }
                int page = 1;
                if (Request.QueryString["page"] != null) page = Convert.ToInt32(Request.QueryString["page"].Trim());
                // s is the search text and page defaults to 1. list runs before substitution, so
                // whatever it leaves in dicConfig ends up in the page.
                classinstance.list(s, page);
                str = iofso.utils.ReadFile(path + optype + ".htm.aspx", "utf-8");
                // Include markers ---!!!name!!!--- are expanded first. Then each ---$$$key$$$---
                // is replaced by the HTML-decoded dicConfig value.
                str = iofso.utils.RegexString(str, "---!!!\\S+!!!---", "---!!!", "!!!---", path);
                foreach (KeyValuePair<string, string> pair in classinstance.dicConfig)
                {
                    str = str.Replace("---$$$" + pair.Key + "$$$---", Server.HtmlDecode(pair.Value));
                }
            }
            else if (optype == "details")
            {
                str = iofso.utils.ReadFile(path + optype + ".htm.aspx", "utf-8");
                str = iofso.utils.RegexString(str, "---!!!\\S+!!!---", "---!!!", "!!!---", path);
                // details runs after the includes are expanded but before substitution.
                classinstance.details(Request.QueryString["id"]);

                foreach (KeyValuePair<string, string> pair in classinstance.dicConfig)
                {
                    str = str.Replace("---$$$" + pair.Key + "$$$---", Server.HtmlDecode(pair.Value));
                }
            }
          else if (optype == "right")
            {
                str = iofso.utils.ReadFile(path + optype + ".htm.aspx", "utf-8");

                foreach (KeyValuePair<string, string> pair in classinstance.dicConfig)
                {
                    // Unlike index and details, right expands no includes and inserts values
                    // without HtmlDecode. Its output is written directly, without the closing
                    // comment.
                    str = str.Replace("---$$$" + pair.Key + "$$$---", pair.Value );
                }
                Response.Write(str);
                Response.End();
            }
             else if (optype == "place")
            {
                DataTable dt = classinstance.ld.ds(CommandType.Text, "select id,title from [place] order by ordernum,id", null).Tables[0];
                string s = "";
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Produces id|title pairs joined by commas, for example '1|A,2|B'. An
                        // empty table gives an empty reply.
                        s = s + dt.Rows[i]["id"] + "|" + dt.Rows[i]["title"] + ",";
                    }
                    s = s.Remove(s.Length - 1);
                }
                Response.Write(s);
                Response.End();
            }
            else if (optype == "add")
            {
                 string[] keys = Request.Form.AllKeys;
                 if (keys.Length > 0)
                 {
                     // Posted fields are taken in order as chufa, zhida, gongsi and content, so
                     // the form must post exactly four fields in that order. isHide is always '0'.
                     string strsql = "insert into [info](chufa,zhida,gongsi,content,isHide) values(";

                     for(int i = 0;i < keys.Length ;i++)
                     {
                         // An empty field sets str to the error text, and that text blocks the
                         // insert at the end.
                         if (Request.Form[i].ToString().Trim() != "") strsql = strsql + "'" + Request.Form[i].ToString().Replace("'", "''") + "',";
                         else str = "提交表单错误";
                     }
                     strsql += "'0')";
                     if (str != "提交表单错误") str = classinstance.ld.Operate(CommandType.Text, strsql, null);
                 }
                 else
                 {
                     str = "提交表单错误";
                 }
            }
             else if (optype == "edittable")
             {
                 DataTable dt = classinstance.ld.ds(CommandType.Text, "select id,place_id from [info] order by id", null).Tables[0];
                 for (int i = 0; i < dt.Rows.Count; i++)
                 {
                     // Wraps each place_id in commas, so '3' becomes ',3,'. Each update's result
                     // is written out followed by <br>.
                     string place_id = "," + dt.Rows[i][1].ToString().Trim() + ",";
                     string id = dt.Rows[i][0].ToString();
                     Response.Write(classinstance.ld.Operate(CommandType.Text, "update [info] set place_id='" + place_id + "' where id=" + id, null) + "<br>");
                 }
                 Response.End();
             }
            else if(optype == "insertautocomplete")

             {
                 // The autocomplete table is emptied first and then rebuilt from the info rows
                 // whose ishide is '0'.
                 classinstance.ld.Operate(CommandType.Text, "delete from [autocomplete]", null);
                 DataTable dt = classinstance.ld.ds(CommandType.Text, "select zhida,zhouzhuan from [info] where ishide='0'", null).Tables[0];
                 if (dt.Rows.Count > 0)
                 {
                     str = "";
                     for (int i = 0; i < dt.Rows.Count; i++)
                     {
                         // zhida and zhouzhuan are joined and a fixed prefix is removed. '.', ':'
                         // and the full-width '：' become spaces, and double spaces are collapsed
                         // in a single pass before the text is split into words.
                         string titlestr = dt.Rows[i][0].ToString().Trim() + " " + dt.Rows[i][1].ToString().Trim();
                         titlestr = titlestr.Replace("临沂-", "");
                         titlestr = titlestr.Replace(".", " ");
                         titlestr = titlestr.Replace(":", " ");
                         titlestr = titlestr.Replace("：", " ");
                         titlestr = titlestr.Replace("  ", " ");
                         titlestr = titlestr.Trim();
                         if (titlestr != ",")
                         {
                            string[] cities = titlestr.Split(' ');
                            for(int x = 0;x < cities.Length;x ++)
                            {
                                string title = cities[x].Trim();

                                // A new word is inserted with its full and short pinyin joined by
                                // a comma and upper-cased. A word that is already present has its
                                // counts raised by one instead.
                                DataTable dataTable = classinstance.ld.ds(CommandType.Text, "select title from [autocomplete] where title='" + title.Replace("'", "''") + "'", null).Tables[0];

                                if (dataTable.Rows.Count <= 0)
                                {
                                    string pinyin = welrevan.Common.pinyin.cnToPinYin(title) + "," + welrevan.Common.pinyin.cnToShortPinYin(title);
                                    pinyin = pinyin.Trim();
                                    // Skipped when both pinyin forms are empty, which leaves only
                                    // ','.
                                    if (pinyin != ",")
                                    {
                                        pinyin = pinyin.ToUpper();
                                        string strsql = "insert into [autocomplete] (title,pinyin) values('" + title.Replace("'", "''") + "','" + pinyin.Replace("'", "''") + "')";
                                        classinstance.ld.Operate(CommandType.Text, strsql, null);
                                    }
                                }
                                else
                                {
                                    string strsql = "update [autocomplete] set counts=counts+1 where title='" + title.Replace("'", "''") + "'";
                                    classinstance.ld.Operate(CommandType.Text, strsql, null);
                                }
                            }
                        } 
                     }
                     str = "写入成功";
                 }
             }
            else if (optype == "outsearch")
            {
                string ip = Request.UserHostAddress;
                welrevan.Common.webconfig myconfig = new welrevan.Common.webconfig("/");
                // The ipconfig connection string holds a virtual path to an IP database file,
                // which is mapped to disk.
                string dbpath = Server.MapPath(myconfig.GetConnectionString("ipconfig")); //调用IP库
                str = UI.ip.IpToAddress(dbpath, ip, "1");
                // One fixed place name gets a plain message. Any other place gets a count of info
                // rows whose zhida, zhouzhuan, gongsi or content contains it.
                if (str != "临沂")
                {
                    string sqlstr = str.Replace("'", "''");
                    string strsql = "select count(id) from [info] where (zhida like '%" + sqlstr + "%' or zhouzhuan like '%" + sqlstr + "%' or gongsi like '%" + sqlstr + "%' or content like '%" + sqlstr + "%')";
                    // The reply is a JavaScript document.write statement, and the link carries the
                    // URL-encoded place name.
                    str = "document.write('" + str + "共有<a href=\"http://wuliu.example/index("+ Server.UrlEncode(str) + ").aspx\" style=\"cursor:pointer; color:red;\" target=\"_blank\">" + classinstance.ld.Select(CommandType.Text, strsql, null) + "家物流</a>');";
                }else str = "暂无同城快运信息";
                Response.Write(str);
                Response.End();
            }
            //*****************************//
            str = str + "<!--本页面由[示例网络site.example][示例网络助力经营]物流系统自动生成于" + System.DateTime.Now.ToString() + "-->";
            // Clearing the controls and adding one Literal makes the page output exactly str.
            this.Controls.Clear();
            System.Web.UI.WebControls.Literal l1 = new Literal();
            l1.Text = str;
            this.Controls.Add(l1);
            
        }
          
    }

}
