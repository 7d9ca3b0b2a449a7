/*
 * Base page for collection pages. The constructor copies ext, includepath and thems from the
 * settings file that UI.utils loads. init either records a posted task in an XML file under
 * App_Data named after the page, or renders that page's template with the recorded tasks as table
 * rows.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using welrevan.Common;
using welrevan.Data;

namespace welrevan.Caiji
{
    /// <summary>
    /// 采集页面基类:采集配置单的ext、includepath、thems,采集任务记录在App_Data下以采集名称命名的XML中
    /// </summary>
    public class webUI : Page
    {
        /// <summary>
        /// Filled in the constructor; a key missing from dicConfig makes the constructor throw.
        /// </summary>
        protected string ext, includepath, thems;
        public webUI()
        {
            UI.utils u = new UI.utils();
            ext = u.dicConfig["ext"];
            includepath = u.dicConfig["includepath"];
            thems = u.dicConfig["thems"];
        }
        /// <summary>
        /// optype为add时记录提交的采集任务,否则返回采集页面和已记录的任务
        /// </summary>
        public string init(string optype, string name)
        {
            string tasks = Server.MapPath(format.realpath + "App_Data/" + name.ToLower() + ".xml");
            // A new file gets an empty TASKS element so that XmlData and the later /WILDWOLF/TASKS
            // lookup have a node to work on.
            if (!File.Exists(tasks))
                iofso.utils.WriteFile("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<WILDWOLF><TASKS></TASKS></WILDWOLF>", tasks, false, "utf-8");
            XmlData xml = new XmlData(tasks);
            if (optype == "add")
            {
                string url = Request.Form["url"], key = Request.Form["key"], province = Request.Form["province"];
                if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(key)) return "必须输入要搜索的内容";
                // The placeholders in the posted url are replaced by the URL-encoded key and
                // province, e.g. key a b becomes a+b.
                url = url.Replace("---@@@key@@@---", HttpUtility.UrlEncode(key)).Replace("---@@@province@@@---", HttpUtility.UrlEncode(province));
                if (!xml.chkUrl(url)) return "已存在此采集任务";
                // Each value is HTML-encoded before being concatenated into the XML item.
                string item = "<URL>" + HttpUtility.HtmlEncode(url) + "</URL><KEY>" + HttpUtility.HtmlEncode(key) + "</KEY><PROVINCE>" + HttpUtility.HtmlEncode(province) + "</PROVINCE>";
                return xml.addValue("TASKS", "TASK", item);
            }
            string list = "";
            foreach (string task in xml.ranSack(xml.getNodeList("/WILDWOLF/TASKS")[0]))
            {
                list += "<tr>";
                // Each field keeps only the text after its first |||, e.g. URL|||x gives x.
                foreach (string field in task.Split(new string[] { "!!!@@@!!!" }, StringSplitOptions.RemoveEmptyEntries))
                    list += "<td>" + field.Substring(field.IndexOf("|||") + 3) + "</td>";//节点内容已是转义过的XML
                list += "</tr>";
            }
            string folder = Server.MapPath(includepath + "templates/" + thems + "/templates/");
            string str = iofso.utils.ReadFile(folder + name.ToLower() + ".htm.aspx", "utf-8");
            // Markers such as ---!!!name!!!--- are handed to RegexString with the template folder
            // before the list and includepath placeholders are filled.
            str = iofso.utils.RegexString(str, @"---!!!\S+!!!---", "---!!!", "!!!---", folder);
            return str.Replace("---$$$list$$$---", list).Replace("---$$$includepath$$$---", includepath);
        }
    }
}
