/*
 * Serves a form-posted backup tool. Depending on optype, it deletes a file, lists a database's
 * tables with their row counts, or exports one table into a file on the server through
 * linkData.bkDataBase. Each branch writes a plain text reply and ends the response.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using welrevan;
using welrevan.Data;
using welrevan.Common;
using welrevan.UI;
using welrevan.iofso;
namespace welrevan._TALDAFEN.indexaspx
{
    public class backup : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected void Page_Load(object sender, EventArgs e)
        {
            Session["status"] = "stop";
            if (Request.Form["optype"] != null)
            {
                string optype = Request.Form["optype"].ToLower();
                if (optype == "deltofile")
                {
                    iofso.utils.deleteFile(Server.MapPath(Request.Form["tofile"].ToLower()));
                    write("OK");
                }
                else
                {
                   
                    // Response.End inside write stops the request, so the error text below is only
                    // sent when connstr is missing.
                    if (Request.Form["connstr"] != null)
                    {
                        string connstr = Request.Form["connstr"].Trim();
                         // A string containing neither word is taken as a site-relative database
                         // file path and mapped to a physical path.
                         if (!connstr.Contains("server") && !connstr.Contains("database"))
                            connstr = Server.MapPath(connstr);
                        linkData ld = new linkData(connstr);
                        string str = "";
                        if (optype == "gettables")
                        {
                            string[] tables = ld.getTables();
                            // The reply has the shape OK共N个表|names|counts; e.g. tables a and b
                            // with 3 and 5 rows give OK共2个表|a,b|3,5, and zero tables give OK共0个表.
                            str = str + "OK共" + tables.Length + "个表|";
                            string num = "|";
                            for (int i = 0; i < tables.Length; i++)
                            {
                                str = str + tables[i] + ",";
                                num = num + ld.Select(CommandType.Text, "select count(0) from [" + tables[i] + "]", null) + ",";
                            }
                            str = str.Remove(str.Length - 1);
                            num = num.Remove(num.Length - 1);
                            str = str + num;
                        }
                        else
                        {
                            string id = "";
                            if (Request.Form["id"] != null) id = Request.Form["id"].Trim();
                            // optype goes to bkDataBase in its original case. A null result is
                            // answered with WRONG; otherwise the exported text is written as UTF-8
                            // to tofile, and WriteFile's return value is sent.
                            str = ld.bkDataBase(Request.Form["optype"].Trim(), Request.Form["table"].Trim(), id);
                            if (str != null)
                                str = iofso.utils.WriteFile(str, Server.MapPath(Request.Form["tofile"].Trim()), true,"utf-8");
                            else str = "WRONG";
                        }
                        write(str);
                    }
                    write("连接数据库出错");
                }
            }
        }
        private void write(string str)
        {
            Response.Write(str);
            Response.End();
        }
    }
}
