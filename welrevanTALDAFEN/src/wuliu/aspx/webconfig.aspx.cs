/*
 * Handles posted edits to a folder's web.config, or to the XML settings file it names, chosen by
 * the optype query value. For optype webconfig, the path value picks the folder and ac picks
 * connection strings (c) or appSettings (a). edittype then names one key to save, or is all, in
 * which case every posted field goes through editWebConfig. For optype config, every posted field
 * is written into the XML file that the config setting points to. Results are written out through
 * done, which ends the response.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Collections;

namespace welrevan._TALDAFEN.wuliu.aspx
{
    /// <summary>
    /// 后台webconfig.aspx---添加webconfig.aspx页面后台方法
    /// </summary>
    public partial class webconfig : System.Web.UI.Page
    {
        /// <summary>
        /// Created per request in Page_Load and shared with editWebConfig and arrkeys, which both
        /// write through it.
        /// </summary>
        private Common.webconfig wc;
        /// <summary>
        /// Set by arrkeys when a fixed key was saved, so editWebConfig can still report OK when no
        /// other fields remain.
        /// </summary>
        bool hasXG = false;
        protected void Page_Load(object sender, EventArgs e)
        {

            string optype = Request.QueryString["optype"];
            string path = Request.QueryString["path"];
            // root maps to the site root; any other value, e.g. admin, becomes ~/admin/.
            if (path != "root")
                path = "~/" + path + "/";
            else
                path = "~";
            if (optype == "webconfig")
            {
                wc = new Common.webconfig(path);
                string edittype = Request.QueryString["edittype"];
                string ac = Request.QueryString["ac"];
                if (edittype != "all")
                {
                    // Single-key edit: the posted field named like edittype supplies the value,
                    // saved without the encryption or quote replacement done in editWebConfig.
                    if (ac == "c")
                        wc.ModifyConnectionString(edittype, Request.Form[edittype].Trim());
                    else if (ac == "a")
                        wc.ModifyAppSetting(edittype, Request.Form[edittype].Trim());
                    // OK is written even when ac is neither c nor a and nothing was saved.
                    done("OK");
                }
                else
                {
                    done(editWebConfig(ac));
                }
            }
            else if(optype=="config")
            {
                wc = new Common.webconfig(path);
                // The config setting holds a virtual path, mapped here to the file on disk.
                string config = Server.MapPath(wc.GetConnectionString("config"));//路径
                string[] keys = Request.Form.AllKeys;//关键字
                if (keys.Length > 0)
                {
                    // Each row pairs a trimmed field name with its HTML-encoded value, e.g.
                    // title=a<b gives {title, a&lt;b}; Request.Form[i] follows the same order as
                    // AllKeys, so row i matches keys[i].
                    string[,] newXml = new string[keys.Length, 2];//数组
                    for (int i = 0; i != keys.Length; i++)
                    {
                        newXml[i, 0] = keys[i].ToString().Trim();
                        newXml[i, 1] = Server.HtmlEncode(Request.Form[i].ToString());
                    }
                    Data.XmlData x = new Data.XmlData(config);
                    // The text returned by updateValue for the /wildwolf node becomes the
                    // response.
                    done(x.updateValue("/wildwolf", newXml));
                }
                
            }
        }
        /// <summary>
        /// Saves the posted fields other than the fixed keys into the section picked by ac, and
        /// returns OK or WRONG.
        /// </summary>
        private string editWebConfig(string ac)
        {

            // arrkeys must run first: it saves the fixed keys, sets hasXG and returns the
            // remaining names.
            string[] warr = arrkeys(ac);
            if (warr.Length > 0)
            {
                // Read after arrkeys has saved any posted isencrypt to this folder's file, which
                // is searched first, so a value sent in the same request already decides whether
                // the other fields are encrypted.
                string isencrypt = wc.IsEncrypt;//加密
                if (isencrypt == null)
                    isencrypt = "0";
                for (int i = 0; i != warr.Length; i++)
                {
                    string key = warr[i];
                    string value = Request.Form[key].ToString().Trim().Replace("\"", "'");
                    if (isencrypt=="1")
                        value = Common.format.Encrypt(value, Common.format.Md5(wc.GetOraConnString("encryptstring"), 16));
                    if (ac == "c")
                        wc.ModifyConnectionString(key, value);
                    else if (ac == "a")
                        wc.ModifyAppSetting(key, value);
                }
                return "OK";
            }
            else
            {
                // No other fields were posted: OK only if a fixed key was saved.
                if (hasXG)
                    return "OK";
                else
                    return "WRONG";
            }
        }
        private string[] arrkeys(string ac)//获取不包含isencrypt-encryptstring-ishosttran的关键字数组
        {



            hasXG = false;//是否有需修改的项目
            string runstring = ",isencrypt,encryptstring,ishosttran,";//直接保存、不加密的值,整个关键字相同才算
            ArrayList listkeys = new ArrayList();
            string[] keys = Request.Form.AllKeys;
            if (keys != null)
            {
                for (int i = 0; i != keys.Length; i++)
                {
                    string key = keys[i].Trim();
                    if (runstring.Contains("," + key + ","))
                    {
                        // Fixed keys are always saved as plain text, never encrypted.
                        if (ac == "c")
                            wc.ModifyConnectionString(keys[i], Request.Form[key].ToString().Trim().Replace("\"", "'"));
                        else if (ac == "a")
                            wc.ModifyAppSetting(keys[i], Request.Form[key].ToString().Trim().Replace("\"", "'"));
                        hasXG = true;
                    }
                    else
                        listkeys.Add(key);
                }
                // Returned in form order.
                return (string[])listkeys.ToArray(typeof(string));
            }
            return null;
        }
        private void done(string str)//处理完成,输出处理后的信息
        {
            Response.Write(str);
            // Response.End stops the page, so nothing after a done call runs.
            Response.End();
        }
    }
}
