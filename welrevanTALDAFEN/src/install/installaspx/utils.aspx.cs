/*
 * Handles the install wizard's requests, chosen by the optype query value: it can mark the install
 * as finished, edit web.config connection strings or app settings, rewrite an XML config file, or
 * maintain the hosttranlist forwarding entries, and any other request goes to the install class's
 * init. A marker file under includepath acts as the lock. Once that file exists, every request
 * skips the editing branches and gets the lock page. Each branch ends by calling done, which
 * writes the text and ends the response, so nothing after a done call runs. The webconfig batch
 * path shares the wc field and the hasXG flag between editWebConfig and arrkeys, which must run in
 * that order.
 */
using System;
using System.Web.UI;
using welrevan.Common;
using System.Collections;
using welrevan.iofso;

namespace welrevan._TALDAFEN.install.installaspx
{
    /// <summary>
    ///程序使用的工具类安装页面---发布时删除
    /// </summary>
    public partial class utils : System.Web.UI.Page
    {

        /// <summary>
        /// Each branch assigns this before use, and editWebConfig and arrkeys read it, so it must
        /// be set before editWebConfig runs.
        /// </summary>
        private Common.webconfig wc;//每个要修改web.config的页面的此类的共同对象
        protected void Page_Load(object sender, EventArgs e)
        {          
            string optype = Request.QueryString["optype"];//操作类型

            // newIns supplies includepath, which is the root for both the lock file and the
            // default web.config path.
            UI.install newIns = new UI.install();
            string includepath = newIns.includepath;
            string path = includepath;
            // Any path query value, whatever its content, switches web.config edits from
            // includepath to the site root "/".
            if (Request.QueryString["path"] != null)
            {
                path = "/";
            }
            // The lock is only the existence of the marker file that the laststep branch writes.
            // It gates every branch except the final else.
            bool locked = System.IO.File.Exists(Server.MapPath(includepath + "taldafen.com.aspx"));//已安装时每一步都只返回锁定页面
            if (optype == "laststep" && !locked)//安装停止
            {
                //完成安装程序,将文件生成到首页
                done(welrevan.iofso.utils.WriteFile("请勿删除此文件!!!!!TALDAFEN.com系统已正确安装", Server.MapPath(includepath + "taldafen.com.aspx"), false, "utf-8"));

            }
            else if (optype == "webconfig" && !locked)//如果是创建webconfig文件，view.aspx页面
            {

                wc = new Common.webconfig(path);
                string edittype = Request.QueryString["edittype"];
                string ac = Request.QueryString["ac"];
                // edittype names one form field to save on its own, or is "all" for a batch
                // through editWebConfig. ac picks connection strings ("c") or app settings ("a").
                // With any other ac nothing is written, yet the reply is still OK.
                if (edittype != "all")
                {
                    if (ac == "c")
                        wc.ModifyConnectionString(edittype, Request.Form[edittype].Trim());
                    else if (ac == "a")
                        wc.ModifyAppSetting(edittype, Request.Form[edittype].Trim());
                    done("OK");
                }
                else
                {
                    // editWebConfig answers OK when something was saved and WRONG when nothing
                    // was.
                    done(editWebConfig(ac));
                }
            }
            else if (optype == "config" && !locked)
            {
                  wc = new Common.webconfig(path);
                  // The config connection string holds a virtual path to the XML file, which is
                  // mapped to disk here.
                  string config = Server.MapPath(wc.GetConnectionString("config"));//路径
                  string[] keys = Request.Form.AllKeys;//关键字
                  // With no posted fields no done call is made, so no reply text is written.
                  if (keys.Length > 0)
                  {
                      // Each posted field becomes a [name, value] row, with the value HTML-encoded
                      // and the name only trimmed. For example, a=1&b=<x> gives
                      // {{a,1},{b,&lt;x&gt;}}.
                      string[,] newXml = new string[keys.Length, 2];//数组
                      for (int i = 0; i != keys.Length; i++)
                      {
                          newXml[i, 0] = keys[i].ToString().Trim();
                          newXml[i, 1] = Server.HtmlEncode(Request.Form[i].ToString());
                      }
                    Data.XmlData x = new Data.XmlData(config);
                    // updateValue applies the rows under the /wildwolf node, and its return text
                    // is sent back as the reply.
                    done(x.updateValue("/wildwolf", newXml));
                  }
            }
            else if (optype == "settran" && !locked)//如果是修改转发外部站点
            {
                string hosttran = Request.Form["hosttran"].Trim();
                // Only a single host|target pair is accepted. Empty input, no bar, or more than
                // one bar is rejected. For example, 'a.com|b.com' passes, but 'a|b|c' fails
                // because its first and last bar differ.
                if (hosttran == "" || hosttran.IndexOf("|") == -1 || hosttran.IndexOf("|") != hosttran.LastIndexOf("|"))
                    done("转发格式错误");
                // Forwarding always edits the root web.config, whatever the path query says.
                wc = new Common.webconfig("/");
                string hosttranlist = wc.GetConnectionString("hosttranlist");
                bool isexit=false;//是否已存在此值
                // hosttranlist is a comma-separated list of host|target pairs.
                string[] arrHostTran = hosttranlist.Split(',');
                // The loop stops at the first entry that either equals the submitted pair exactly
                // (isexit) or shares its host with a different target. A shared host is rejected
                // outright, even for del. Because the exact check comes first, an identical pair
                // is never reported as a duplicate host.
                for (int i = 0; i < arrHostTran.Length; i++)
                {
                    if (arrHostTran[i] == hosttran)
                    {
                        isexit = true;
                        break;
                    }
                    if (arrHostTran[i].Split('|')[0] == hosttran.Split('|')[0])
                    {
                        done("已存在要转发的域名'" + hosttran.Split('|')[0] + "'");
                        break;
                    }
                }
                string edittype = Request.Form["edittype"];
                if (edittype == "add")
                {
                    if (isexit)
                        done("已存在要转发的设置:'" + hosttran + "'");
                    else
                    {
                        // For example, 'a|x' with 'b|y' added becomes 'a|x,b|y'.
                        hosttranlist = hosttranlist + "," + hosttran;
                    }
                }
                else if (edittype == "del")
                {
                    if (isexit)
                    {
                        // Drops every entry equal to the pair and keeps the others in order. For
                        // example, 'a|x,b|y' minus 'a|x' gives 'b|y'.
                        hosttranlist = string.Join(",", Array.FindAll(arrHostTran, item => item != hosttran));//只去掉这一项
                    }
                    else
                    {
                        done("要删除的转发设置'" + hosttran + "'不存在");
                    }
                }
                string ac = Request.QueryString["ac"];
                // When IsEncrypt is "1", the whole list is encrypted with Md5(wc.EncryptString,
                // 16) as the key before it is stored. An edittype other than add or del stores the
                // list unchanged.
                if (wc.IsEncrypt == "1")
                    hosttranlist = welrevan.Common.format.Encrypt(hosttranlist, welrevan.Common.format.Md5(wc.EncryptString, 16));
                if (ac == "c")
                    wc.ModifyConnectionString("hosttranlist", hosttranlist);
                else if (ac == "a")
                    wc.ModifyAppSetting("hosttranlist", hosttranlist);
                done("OK");
            }
            else//如果是一般请求,view.aspx页面
            {
                String wrong = "WRONG";
                // This template folder under realpath is used both to build the lock page and as
                // the folder passed to init.
                string LockTemplates = Server.MapPath(welrevan.Common.format.realpath + "templates/default/templates/");
                string wrongString = "";
                if (locked)//如果此程序已经安装成功,则生成main.htm.aspx不必要
                {
                    wrong = welrevan.iofso.utils.ReadFile(LockTemplates + "lock.htm.aspx", "utf-8");
                    // Expands the ---!!!name!!!--- include markers against that folder, then fills
                    // in the includepath placeholder.
                    wrong = welrevan.iofso.utils.RegexString(wrong, @"---!!!\S+!!!---", "---!!!", "!!!---", LockTemplates);
                    wrong = wrong.Replace("---$$$includepath$$$---", welrevan.Common.format.realpath);
                    wrongString = "!!!本系统已经安装过,为了确定正确安全的安装,请先通过FTP删除程序目录下的'<font color=\"red\">taldafen.com.aspx</font>'文件!!!";
                    // 7 is the length of inner">, so the message lands just after that marker in
                    // the template.
                    wrong = wrong.Insert(wrong.IndexOf("inner\">") + 7, wrongString);//插入错误发生处的信息
                    done(wrong);
                
                }
                else
                {
                    // When init returns null, the reply stays WRONG.
                    string initResult = newIns.init(optype, LockTemplates);
                    if (initResult != null)
                        wrong = initResult;
                    done(wrong);//完成页面请求操作
                }
            }
        }
        /// <summary>
        /// Response.End stops the request, so every call to done is the last thing its branch does.
        /// </summary>
        private void done(string str)//处理完成,输出处理后的信息
        {
            Response.Write(str);
            Response.End();
        }
        /// <summary>
        /// arrkeys sets this when it saved an isencrypt or encryptstring field, so editWebConfig
        /// can answer OK even when no other keys remain.
        /// </summary>
        bool hasXG = false;//是否修改过
        /// <summary>
        /// 编辑添加web.config文件修改项
        /// </summary>
        /// <param name="ac">编辑类型</param>
        /// <returns></returns>
        private string editWebConfig(string ac)
        {
            // arrkeys has already saved the two encryption fields itself and returns only the
            // remaining keys.
            string[] warr = arrkeys(ac);//不可编辑的关键字运行值将不包含在此数组中如'isencrypt---encryptstring'
            if (warr.Length > 0)//如果有更改则处理更改
            {
                // A null IsEncrypt is treated as "0", meaning off.
                string isencrypt = wc.IsEncrypt;//加密
                if (isencrypt == null)
                    isencrypt = "0";
                for (int i = 0; i != warr.Length; i++)
                {
                    string key = warr[i];
                    // Each value is trimmed and its double quotes are turned into single quotes,
                    // before any encryption and storage.
                    string value = Request.Form[key].ToString().Trim().Replace("\"", "'");
                    if (isencrypt == "1")//如果要加密
                        value=Common.format.Encrypt(value, Common.format.Md5(wc.EncryptString, 16));
                    if (ac == "c")
                        wc.ModifyConnectionString(key, value);
                    else if (ac == "a")
                        wc.ModifyAppSetting(key, value);
                }
                return "OK";
            }
            else//无修改操作
            {
                if (hasXG)
                    return "OK";
                else
                    return "WRONG";
            }
        }

        /// <summary>
        /// 获取不包含isencrypt-encryptstring运行值的关键字数组
        /// </summary>
        /// <param name="ac"></param>
        /// <returns></returns>
        private string[] arrkeys(string ac)
        {
            hasXG = false;//是否有需修改的项目
            // Keys are matched whole by wrapping them in commas. For example, 'isencrypt' matches,
            // but 'isencrypt2' does not.
            string runstring = ",isencrypt,encryptstring,";//整个关键字相同才算
            ArrayList listkeys = new ArrayList();
            string[] keys = Request.Form.AllKeys;
            if (keys != null)
            {
                for (int i = 0; i != keys.Length; i++)
                {
                    string key = keys[i].Trim();
                    if (runstring != "" && (runstring.Contains("," + key + ",")))//关键字过滤
                    {
                        if (ac == "c")
                            wc.ModifyConnectionString(keys[i], Request.Form[key].ToString().Trim().Replace("\"", "'"));
                        else if (ac == "a")
                            wc.ModifyAppSetting(keys[i], Request.Form[key].ToString().Trim().Replace("\"", "'"));
                        hasXG = true;
                        // Removing the matched name means a repeated key is handled only once.
                        // After both names have been seen, runstring is ",".
                        runstring = runstring.Replace("," + key + ",", ",");//有效取代掉
                    }
                    else
                        listkeys.Add(key);
                }
                return (string[])listkeys.ToArray(typeof(string));
            }
            return null;
        }
    }
}
