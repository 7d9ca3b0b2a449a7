/*
 * Renders product and news lists as ul link lists for templates. plist and nlist each run a query
 * for visible rows in display order and pass the result to links. links builds each href from a
 * prefix, the row id and dicConfig["ext"].
 */
using System;
using System.Data;

namespace welrevan.UI.xinya
{
    /// <summary>
    /// xinya前台和后台共用类,以及模板中---$$$方法(参数)$$$---调用的方法
    /// </summary>
    public class utils : UI.utils
    {
        /// <summary>
        /// 产品分类下的产品列表
        /// </summary>
        public string plist(int sortid)
        {
            return links("p", ld.ds(CommandType.Text, "select id,shorttitle from [product] where ishide='0' and sort_id=@p0 order by ordernum,id", null, sortid));
        }
        /// <summary>
        /// 新闻分类下的新闻列表(nsort_id为分类id或以它结尾的分类路径)
        /// </summary>
        public string nlist(int nsortid)
        {
            // nsort_id holds either a plain id or a comma path ending in it; for 5, "5" and "1,5"
            // match but "1,15" does not.
            return links("n", ld.ds(CommandType.Text, "select id,shorttitle from [news] where ishide='0' and (nsort_id=@p0 or nsort_id like @p1) order by ordernum,id", null, nsortid.ToString(), "%," + nsortid));
        }
        private string links(string url, DataSet ds)
        {
            string html = "<ul>";
            foreach (DataRow dr in ds.Tables[0].Rows)
                html += "<li><a href=\"" + url + dr["id"] + dicConfig["ext"] + "\">" + dr["shorttitle"].ToString().Trim() + "</a></li>";
            return html + "</ul>";
        }
    }
}
