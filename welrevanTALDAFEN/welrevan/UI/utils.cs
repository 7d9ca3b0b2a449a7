/*
 * Gives pages the database link and settings named by the web.config chain of the request's
 * folder. The constructor turns connstr into a linkData and loads the XML file named by config
 * into dicConfig. Either stays unset or empty when its setting is missing. dicColNameRows and
 * sepPage query through ld, so they need connstr to have been found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Xml;
using welrevan.Common;
using welrevan.Data;

namespace welrevan.UI
{
    /// <summary>
    /// 页面共用类:请求目录的数据库链接和配置单
    /// </summary>
    public class utils
    {
        /// <summary>
        /// 请求目录web.config中connstr的数据库链接
        /// </summary>
        public linkData ld;
        /// <summary>
        /// 配置单(根节点WILDWOLF)的各子节点
        /// </summary>
        public Dictionary<string, string> dicConfig = new Dictionary<string, string>();
        /// <summary>
        /// sepPage所取当前页的数据
        /// </summary>
        public DataSet ds;
        public utils()
        {
            HttpContext context = HttpContext.Current;
            webconfig wc = new webconfig(VirtualPathUtility.GetDirectory(context.Request.Path));
            string connstr = wc.GetConnectionString("connstr");
            if (connstr != null)
            {
                // A value containing neither server nor database (case-sensitive) is taken as a
                // relative file path and mapped to disk.
                if (!connstr.Contains("server") && !connstr.Contains("database"))
                    connstr = context.Server.MapPath(connstr);
                ld = new linkData(connstr);
            }
            string config = wc.GetConnectionString("config");
            if (config != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(context.Server.MapPath(config));
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                    if (node is XmlElement) dicConfig[node.Name.ToLower()] = node.InnerText.Trim();
            }
        }
        /// <summary>
        /// 网址类型对应的表名
        /// </summary>
        public string tableName(string url)
        {
            switch (url)
            {
                case "p": return "product";
                case "psort": return "psort";
                case "n": return "news";
                case "nsort": return "nsort";
                case "common": return "common";
                case "lang": return "lang";
                default: return null;
            }
        }
        /// <summary>
        /// 第一行数据:列名→去空格的值;没有数据时每列为null
        /// </summary>
        public Dictionary<string, string> dicColNameRows(string sql, params object[] values)
        {
            DataTable dt = ld.ds(CommandType.Text, sql, null, values).Tables[0];
            // Lookups by column name ignore case.
            Dictionary<string, string> dic = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataColumn dc in dt.Columns)
                dic[dc.ColumnName] = dt.Rows.Count > 0 ? dt.Rows[0][dc].ToString().Trim() : null;
            return dic;
        }
        /// <summary>
        /// 分页:ds为第page页的数据,返回分页链接,link中的currentpage换成页码
        /// </summary>
        public string sepPage(string table, string where, int size, int page, string link, string orderBy, params object[] values)
        {
            int count = Convert.ToInt32(ld.Select(CommandType.Text, "select count(0) from [" + table + "]" + where, null, values));
            // Pages round up and are at least one, e.g. 25 rows at size 10 give 3 pages and 0 rows
            // give 1; page is then clamped into 1..pages.
            int pages = Math.Max(1, (count + size - 1) / size);
            page = Math.Min(Math.Max(page, 1), pages);
            // The two range bounds follow the caller's values, and the query refers to them as @p
            // plus their positions, e.g. with two values they are @p2 and @p3.
            object[] parms = new object[values.Length + 2];
            values.CopyTo(parms, 0);
            // Row numbers start at 1, e.g. page 2 at size 10 covers rows 11 to 20.
            parms[values.Length] = (page - 1) * size + 1;
            parms[values.Length + 1] = page * size;
            // id is added as the last sort key so rows with equal orderBy values keep one order
            // across pages.
            ds = ld.ds(CommandType.Text, "select * from (select row_number() over(order by " + orderBy + ",id) as rownum,* from [" + table + "]" + where
                + ") as t where rownum between @p" + values.Length + " and @p" + (values.Length + 1) + " order by rownum", null, parms);
            string html = "<div class=\"page\">共" + count + "条 " + page + "/" + pages + "页 ";
            for (int i = 1; i <= pages; i++)
                html += i == page ? "<b>" + i + "</b> " : "<a href=\"" + link.Replace("currentpage", i.ToString()) + "\">" + i + "</a> ";
            return html + "</div>";
        }
    }
}
