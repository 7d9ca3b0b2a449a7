/*
 * Edits the settings of a site folder, chosen by query string. optype webconfig changes connection
 * strings (ac=c) or appSettings (ac=a) in the web.config of the folder named by path. optype
 * config writes the posted fields into the XML file whose path is the config connection string.
 * For edittype=all, arrkeys first saves the reserved keys as posted and collects the rest;
 * editWebConfig then saves the rest, encrypting them when isencrypt is 1. hasXG records across
 * these two calls whether a reserved key was saved.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.UI;
using welrevan.Common;
using welrevan.Data;

namespace welrevan._TALDAFEN.indexaspx
{
    public class utils : System.Web.UI.Page
    {
        webconfig wc;
        bool hasXG = false;
        protected void Page_Load(object sender, EventArgs e)
        {
            string optype = Request.QueryString["optype"];
            if (optype == "webconfig")
            {
                string path = Request.QueryString["path"];
                // path=root picks the site root, and any other value is taken as a folder under
                // it; for example, path=user gives ~/user/.
                if (path == "root") path = "~";
                else path = "~/" + path + "/";
                wc = new webconfig(path);
                string edittype = Request.QueryString["edittype"];
                string ac = Request.QueryString["ac"];
                if (edittype != "all")
                {
                    // A single key is named by edittype and read from the form field of the same
                    // name. The answer is OK whatever ac is.
                    if (ac == "c")
                        wc.ModifyConnectionString(edittype, Request.Form[edittype].Trim());
                    else if (ac == "a")
                        wc.ModifyAppSetting(edittype, Request.Form[edittype].Trim());
                    done("OK");
                }
                else
                {
                    done(editWebConfig(ac));
                }
            }
            else if (optype == "config")
            {
                wc = new webconfig("~/" + Request.QueryString["path"] + "/");


                // The config connection string holds the XML file's virtual path, which MapPath
                // turns into a disk path.
                string path = Server.MapPath(wc.GetConnectionString("config"));
                string[] keys = Request.Form.AllKeys;
                if (keys.Length > 0)
                {
                    string[,] nodes = new string[keys.Length, 2];
                    for (int i = 0; i < keys.Length; i++)
                    {
                        nodes[i, 0] = keys[i].ToString().Trim();
                        // Form values are read by index, in the same order as AllKeys, and are
                        // HTML-encoded before they are written.
                        nodes[i, 1] = Server.HtmlEncode(Request.Form[i].ToString());
                    }
                    XmlData xml = new XmlData(path);
                    done(xml.updateValue("/wildwolf", nodes));
                }
            }
        }
        private string editWebConfig(string ac)
        {
            string[] keys = arrkeys(ac);
            if (keys.Length > 0)
            {
                // IsEncrypt is read after arrkeys has already saved any posted reserved keys. A
                // missing setting counts as 0.
                string encrypt = wc.IsEncrypt;
                if (encrypt == null) encrypt = "0";
                for (int i = 0; i < keys.Length; i++)
                {
                    string key = keys[i];
                    string value = Request.Form[key].ToString().Trim().Replace("\"", "'");
                    if (encrypt == "1")
                        value = format.Encrypt(value, format.Md5(wc.GetOraConnString("encryptstring"), 16));
                    if (ac == "c")
                        wc.ModifyConnectionString(key, value);
                    else if (ac == "a")
                        wc.ModifyAppSetting(key, value);
                }
                return "OK";
            }
            else
            {
                // With nothing left to encrypt, the answer is OK only if a reserved key was saved.
                // For example, a form with just isencrypt gives OK and an empty form gives WRONG.
                if (hasXG) return "OK";
                else return "WRONG";
            }
        }
        private string[] arrkeys(string ac)
        {
            // Reset so that a reserved key saved by an earlier call does not count.
            hasXG = false;
            // Keys are wrapped in commas before the search, so only a whole key matches. For
            // example, "encrypt" gives ",encrypt,", which is not in the list.
            string res = @",isencrypt,encryptstring,ishosttran,";//直接保存、不加密的值,整个关键字相同才算
            ArrayList arr = new ArrayList();//存放可以修改配置项
            string[] keys = Request.Form.AllKeys;
            if (keys != null)
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    string str = keys[i].Trim();
                    // Reserved keys are saved as posted, without encryption, and are left out of
                    // the returned list.
                    if (res.Contains("," + str + ","))
                    {
                        if (ac == "c")
                            wc.ModifyConnectionString(keys[i], Request.Form[str].ToString().Trim().Replace("\"", "'"));
                        else if (ac == "a")
                            wc.ModifyAppSetting(keys[i], Request.Form[str].ToString().Trim().Replace("\"", "'"));
                        hasXG = true;
                        continue;
                    }
                    arr.Add(str);
                }
                return (string[])arr.ToArray(typeof(string));
            }
            else return null;
        }
        private void done(string str)
        {
            Response.Write(str);
            Response.End();
        }
    }
}
