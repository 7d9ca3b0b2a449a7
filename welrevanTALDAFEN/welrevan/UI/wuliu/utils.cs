/*
 * Builds the data for the logistics route pages and stores it in dicConfig. list searches the
 * visible rows of the info table, pages them and fills s, list and page. details copies every
 * column of one row, keyed by lower-cased name.
 */
using System;
using System.Data;
using System.Web;

namespace welrevan.UI.wuliu
{
    /// <summary>
    /// 物流页面共用类,list和details的结果放入dicConfig供模板替换
    /// </summary>
    public class utils : UI.utils
    {
        /// <summary>
        /// 搜索并分页列出显示的线路:dicConfig的s、list、page
        /// </summary>
        public void list(string s, int page)
        {
            string where = " where ishide='0'";
            // One parameter @p0 serves all five columns and is bound once as "%s%", so a row
            // matches when any of those columns contains the text; an empty s adds no clause and
            // binds no parameters.
            if (s != "") where += " and (chufa like @p0 or zhida like @p0 or zhouzhuan like @p0 or gongsi like @p0 or content like @p0)";
            // s is URL-encoded so spaces or & in the search survive in the pager links.
            string link = "utils.aspx?optype=index&s=" + HttpUtility.UrlEncode(s) + "&page=currentpage";
            // Fifteen rows per page, newest id first; the loop below reads ds only after this
            // call.
            string pager = sepPage("info", where, 15, page, link, "id desc", s != "" ? new object[] { "%" + s + "%" } : new object[0]);
            string html = "";
            foreach (DataRow dr in ds.Tables[0].Rows)
                html += "<tr><td><a href=\"utils.aspx?optype=details&id=" + dr["id"] + "\">" + HttpUtility.HtmlEncode(dr["chufa"] + "→" + dr["zhida"]) + "</a></td><td>"
                    + HttpUtility.HtmlEncode(dr["gongsi"].ToString()) + "</td></tr>";
            // Encoded so the search text can be echoed back into the page.
            dicConfig["s"] = HttpUtility.HtmlEncode(s);
            dicConfig["list"] = html;
            dicConfig["page"] = pager;
        }
        /// <summary>
        /// 线路的各字段放入dicConfig,搜索框s为空
        /// </summary>
        public void details(string id)
        {
            dicConfig["s"] = "";
            int n;
            // A non-numeric id leaves n at 0, and the query runs with id 0.
            int.TryParse(id, out n);
            // Null column values become empty strings before encoding.
            foreach (var item in dicColNameRows("select * from [info] where id=@p0", n))
                dicConfig[item.Key.ToLower()] = HttpUtility.HtmlEncode(item.Value ?? "");
        }
    }
}
