/*
 * Produces the installer's step pages from templates, or runs the database script for the
 * createtable step. init treats an empty optype as index and reads templatesFolder plus that name
 * with .htm.aspx. It expands the template's markers through RegexString and fills in the
 * application path.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using welrevan.Common;

namespace welrevan.UI
{
    /// <summary>
    /// 安装程序的各步骤页面
    /// </summary>
    public class install
    {
        /// <summary>
        /// 程序目录,安装锁文件和安装设置所在
        /// </summary>
        public string includepath = format.realpath;
        /// <summary>
        /// optype对应的步骤页面(无optype时为第一步);createtable按数据库脚本建表;没有此步骤时返回null
        /// </summary>
        public string init(string optype, string templatesFolder)
        {
            if (string.IsNullOrEmpty(optype)) optype = "index";
            if (optype == "createtable")
            {
                return new utils().ld.reDataBase(iofso.utils.ReadFile(HttpContext.Current.Server.MapPath(format.realpath + "App_Data/taldafen.sql"), "utf-8"));
            }
            string file = templatesFolder + optype + ".htm.aspx";
            // The file name is built from lowercase letters and digits only; anything else, or a
            // missing template, gives null.
            if (!Regex.IsMatch(optype, "^[a-z0-9]+$") || !File.Exists(file)) return null;
            string str = iofso.utils.ReadFile(file, "utf-8");
            str = iofso.utils.RegexString(str, @"---!!!\S+!!!---", "---!!!", "!!!---", templatesFolder);
            return str.Replace("---$$$includepath$$$---", format.realpath);
        }
    }
}
