/*
 * Answers an admin panel's requests. UI.utils.tableName maps the url query value to a table, and
 * optype picks the action: listing (showcontent), building an edit form (showedit), saving
 * (editadd) or deleting (del). Listings page 15 rows at a time through sepPage. They then render
 * an HTML table whose columns depend on url (psort, p, nsort, n, common, lang), running one lookup
 * query per row for parent or category titles. Edit forms are built by reflection over controls,
 * calling a str<Column> member for each column. Every path ends in write, which sends the text and
 * ends the response.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using welrevan.UI;
using welrevan.UI.xinya;
using System.Reflection;

namespace welrevan._TALDAFEN.user.xinya.userxinyaindex
{
    public class utils : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string url = Request.QueryString["url"];
            UI.utils ul = new UI.utils();
            // A null table name means tableName did not recognise the url, and the page answers
            // with the raw URL.
            string TableName = ul.tableName(url);
            if (TableName != null)
            {
                // id defaults to "0", which editadd treats as a new record. id_html adds 'id-' to
                // paging links only when an id is given.
                string id_html = "";
                string id = "0";
                if (Request.QueryString["id"] != null)
                {
                    id_html = Request.QueryString["id"]+"-";
                    id = Request.QueryString["id"];
                }
                string showtype = Request.QueryString["optype"];
                if(showtype=="showcontent")
                {
                    int page=1;
                    if(Request.QueryString["page"]!=null)
                        page=Convert.ToInt16(Request.QueryString["page"]);
                    // showtype is read from the lower-cased raw URL rather than from QueryString:
                    // it is the text after the last 'showtype=' up to the next '&'. For example,
                    // '...?showtype=1&page=2' gives '1'. With no 'showtype=' in the URL, the
                    // filter is skipped.
                    string substr = Request.RawUrl.ToLower();
                    if (substr.IndexOf("showtype=") != -1)
                    {
                        substr = substr.Substring(substr.LastIndexOf("showtype=") + 9);
                        if (substr.IndexOf("&") != -1)
                            substr = substr.Substring(0, substr.IndexOf("&"));
                    }
                    else substr = "";
                    string sqlstr = "";
                    // psort and nsort list the children of id through their own parent column,
                    // while other tables get no parent filter.
                    if (url == "psort")
                        sqlstr = " fatherid='" + id.Replace("'", "''") + "'";
                    else
                        if (url == "nsort")
                            sqlstr = " nfatherid='" + id.Replace("'", "''") + "'";
                    string where = "";
                    if (sqlstr != "")
                        where = " where" + sqlstr;
                    // The showtype value filters on ishide and is joined with 'and' when a parent
                    // filter exists. For example, psort with id 3 and showtype=0 gives " where
                    // fatherid='3' and ishide='0'".
                    if (substr != "")
                    {
                        if (where != "")
                            where += " and ishide='" + substr.Replace("'", "''") + "'";
                        else
                            where=" where ishide='" + substr.Replace("'", "''") + "'";
                    }
                    // sepPage returns pager HTML whose links are built from url + id- +
                    // currentpage + ext, and that HTML is appended after each table. The rows of
                    // the current page, ordered by ordernum, are then read from ul.ds.
                    sqlstr=ul.sepPage(TableName, where, 15, page, url + id_html + "currentpage" + ul.dicConfig["ext"], "ordernum");
                    if (ul.ds != null && ul.ds.Tables[0].Rows.Count > 0)
                    {
                        DataTable dt = ul.ds.Tables[0];
                        if (dt.Rows.Count > 0)
                        {
                            string sinfo = "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"test\">";
                            string ext = ul.dicConfig["ext"];
                            // opera is the edit/delete cell for each row. $$$id$$$ is replaced by
                            // the row's id, giving span ids such as psort5edit and psort5del.
                            string opera = "<span id=\"" + url + "$$$id$$$edit\" title=\"点击修改\">修改</span>&nbsp;&nbsp;<span title=\"点击删除\" id=\"" + url + "$$$id$$$del\">删除</span>";
                            // fid and querystr stay empty, so child lookups use a bare where
                            // clause and the item links are relative.
                            string fid = "";
                            string querystr = "";
                            if (url == "psort")
                            {
                                sinfo += "<tr style=\"background:#111111;color:white; text-align:center;\"><td>名称</td><td>父ID</td><td>排序</td><td>操作</td></tr>";
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    string str = "";
                                    if (querystr != "")
                                        str = querystr + " and fatherid='" + dt.Rows[i]["id"] + "'";
                                    else
                                        str = " where fatherid='" + dt.Rows[i]["id"] + "'";
                                    // Looks up the row's children. The name links to its own child
                                    // listing (url + id + -1 + ext) when dic["id"] is non-null,
                                    // and otherwise it is shown in red without a link.
                                    string sqlselectid = "select id from [" + TableName + "]" + str;
                                    Dictionary<string, string> dic = ul.dicColNameRows(sqlselectid);
                                    sinfo += "<tr>";
                                    if (dic["id"] != null)
                                        sinfo += "<td><a href=\"" + url + dt.Rows[i]["id"].ToString() + "-1" + ext + "\">" + HttpUtility.HtmlEncode(dt.Rows[i]["shorttitle"].ToString().Trim()) + "</a></td>";
                                    else sinfo += "<td style='color:red;'>" + HttpUtility.HtmlEncode(dt.Rows[i]["shorttitle"].ToString().Trim()) + "</td>";

                                    // A fatherid of 0 marks a top-level entry. Otherwise the
                                    // parent's shorttitle is fetched by its id.
                                    if (dt.Rows[i]["fatherid"].ToString().Trim() != "0")
                                    {
                                        string sqlfather = "select shorttitle from [" + TableName + "] where id=" + dt.Rows[i]["fatherid"].ToString().Trim();
                                        Dictionary<string, string> dicsort = ul.dicColNameRows(sqlfather);
                                        sinfo += "<td>" + HttpUtility.HtmlEncode(dicsort["shorttitle"]) + "</td>";
                                    }
                                    else sinfo += "<td>顶级目录</td>";
                                    sinfo += "<td>" + dt.Rows[i]["ordernum"].ToString().Trim() + "</td>";
                                    sinfo += "<td>" + opera.Replace("$$$id$$$", dt.Rows[i]["id"].ToString()) + "</td>";
                                    sinfo += "</tr>";
                                }
                                sinfo += "</table>";
                                // write ends the response, so none of the later url checks run
                                // after this table.
                                write(sinfo + sqlstr);
                            }
                            else if (url == "p")
                            {
                                sinfo += "<tr style=\"background:#111111;color:white; text-align:center;\"><td>名称</td><td>分类名称</td><td>操作</td></tr>";
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    sinfo += "<tr><td><a href=\"\">" + HttpUtility.HtmlEncode(dt.Rows[i]["shorttitle"].ToString().Trim()) + "</a></td>";
                                    // The category title comes from psort by sort_id and only from
                                    // categories whose ishide is '0'.
                                    string sqlev = "select shorttitle from [psort] where ishide='0' and id=" + dt.Rows[i]["sort_id"].ToString();
                                    Dictionary<string, string> dicev = ul.dicColNameRows(sqlev);
                                    sinfo += "<td>" + HttpUtility.HtmlEncode(dicev["shorttitle"]) + "</td>";
                                    sinfo += "<td>" + opera.Replace("$$$id$$$", dt.Rows[i]["id"].ToString()) + "</td></tr>";
                                }
                                sinfo += "</table>";
                                write(sinfo + sqlstr);
                            }
                            else if (url == "nsort")
                            {
                                // Same layout as the psort table, but it follows nfatherid instead
                                // of fatherid.
                                sinfo += "<tr style=\"background:#111111;color:white; text-align:center;\"><td>名称</td><td>父ID</td><td>排序</td><td>操作</td></tr>";
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    string str = "";
                                    if (querystr != "")
                                        str = querystr + " and nfatherid='" + dt.Rows[i]["id"] + "'";
                                    else
                                        str = " where nfatherid='" + dt.Rows[i]["id"] + "'";
                                    string sqlselectid = "select id from [" + TableName + "]" + str;
                                    Dictionary<string, string> dic = ul.dicColNameRows(sqlselectid);
                                    sinfo += "<tr>";
                                    if (dic["id"] != null)
                                        sinfo += "<td><a href=\"" + url + dt.Rows[i]["id"].ToString() + "-1" + ext + "\">" + HttpUtility.HtmlEncode(dt.Rows[i]["shorttitle"].ToString().Trim()) + "</a></td>";
                                    else sinfo += "<td style='color:red;'>" + HttpUtility.HtmlEncode(dt.Rows[i]["shorttitle"].ToString().Trim()) + "</td>";

                                    if (dt.Rows[i]["nfatherid"].ToString().Trim() != "0")
                                    {
                                        string sqlev = "select shorttitle from [" + TableName + "] where id=" + dt.Rows[i]["nfatherid"].ToString().Trim();
                                        Dictionary<string, string> dicev = ul.dicColNameRows(sqlev);
                                        sinfo += "<td>" + HttpUtility.HtmlEncode(dicev["shorttitle"]) + "</td>";
                                    }
                                    else sinfo += "<td>顶级目录</td>";
                                    sinfo += "<td>" + dt.Rows[i]["ordernum"].ToString().Trim() + "</td>";
                                    sinfo += "<td>" + opera.Replace("$$$id$$$", dt.Rows[i]["id"].ToString()) + "</td>";
                                    sinfo += "</tr>";
                                }
                                sinfo += "</table>";
                                write(sinfo + sqlstr);
                            }
                            // Reached only for url values other than psort, p and nsort, because
                            // those branches end the response in write.
                            if (url == "n")
                            {
                                sinfo += "<tr style=\"background:#111111;color:white; text-align:center;\"><td>名称</td><td>分类名称</td><td>操作</td></tr>";
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    // Each item name links to n<id><ext> and opens in a new tab.
                                    sinfo += "<tr><td><a href=\"" + fid + "n"+dt.Rows[i]["id"] +ext + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(dt.Rows[i]["shorttitle"].ToString().Trim()) + "</a></td>";
                                    string evid = dt.Rows[i]["nsort_id"].ToString().Trim();
                                    // nsort_id may hold a comma-separated path, and only the part
                                    // after the last comma is used. For example, ',2,7' gives '7'.
                                    evid=evid.Substring(evid.LastIndexOf(",")+1);
                                    string sqlev = "select id,shorttitle from [nsort] where id=" + evid;
                                    Dictionary<string, string> dicev = ul.dicColNameRows(sqlev);
                                    // The category links to its own listing unless it is the
                                    // category being viewed, which is shown in red instead.
                                    if (id != dicev["id"])
                                        sinfo += "<td><a href=\"" + url + "/" + dicev["id"] + ext + "\">" + HttpUtility.HtmlEncode(dicev["shorttitle"]) + "</a></td>";
                                    else sinfo += "<td style='color:red;'>" + HttpUtility.HtmlEncode(dicev["shorttitle"]) + "</td>";

                                    sinfo += "<td>" + opera.Replace("$$$id$$$", dt.Rows[i]["id"].ToString()) + "</td></tr>";
                                }
                                sinfo += "</table>";
                                write(sinfo + sqlstr);
                            }
                            else if (url == "common")
                            {
                                sinfo += "<tr style=\"background:#111111;color:white; text-align:center;\"><td>名称</td><td>操作</td></tr>";
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    sinfo += "<tr><td><a href=\"" + fid + "common" + dt.Rows[i]["id"] + ext + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(dt.Rows[i]["shorttitle"].ToString().Trim()) + "</a></td>";
                                    sinfo += "<td>" + opera.Replace("$$$id$$$", dt.Rows[i]["id"].ToString()) + "</td></tr>";
                                }
                                sinfo += "</table>";
                                write(sinfo + sqlstr);
                            }
                            else if (url == "lang")
                            {
                                sinfo += "<tr style=\"background:#111111;color:white; text-align:center;\"><td>名称</td><td>缩写</td><td>操作</td></tr>";
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    // The lang table shows both title and shorttitle, each in an
                                    // empty link.
                                    sinfo += "<tr><td><a href=\"\">" + HttpUtility.HtmlEncode(dt.Rows[i]["title"].ToString().Trim()) + "</a></td>";
                                    sinfo += "<td><a href=\"\">" + HttpUtility.HtmlEncode(dt.Rows[i]["shorttitle"].ToString().Trim()) + "</a></td>";
                                    sinfo += "<td>" + opera.Replace("$$$id$$$", dt.Rows[i]["id"].ToString()) + "</td></tr>";
                                }
                                sinfo += "</table>";
                                write(sinfo + sqlstr);
                            }
                            else
                            {
                                // Any other url that has rows gets this message instead of a
                                // table.
                                write("未定义此URL要显示的内容");
                            }

                        }
                    }
                    else write("记录为0");
                }
                else if (showtype == "showedit")
                {
                    // The table id url-info identifies the form.
                    string html = "<table id=\"" + url + "-info\">";
                    controls ctl = new controls();
                    Type ct = ctl.GetType();
                    // Creates a fresh controls instance by reflection. Properties are set and the
                    // str<Column> members are invoked on obj, while ctl itself serves only for
                    // ctl.ds.
                    object obj = ct.InvokeMember(null, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance
                        | BindingFlags.CreateInstance, null, null, null);
                    string subcallback = "submitedit('" + url + "-info','submit/" + url;
                    if (Request.QueryString["id"] != null)
                    {
                        subcallback += "/" + Request.QueryString["id"].ToString() ;
                        // With an id, the record is loaded. For each column, the property of the
                        // same name is set to the trimmed value before str<Column> is called, so
                        // each form row shows the current data. A column without matching members
                        // makes InvokeMember throw.
                        DataSet dsedit = ctl.ds(TableName, Request.QueryString["id"].ToString());//编辑时SQL
                        foreach (DataColumn dc in dsedit.Tables[0].Columns)
                        {
                            ct.InvokeMember(dc.ColumnName, BindingFlags.SetProperty | BindingFlags.Public
                                            | BindingFlags.Instance, null, obj, new object[] { dsedit.Tables[0].Rows[0][dc.ColumnName].ToString().Trim() });
                            html += (string)ct.InvokeMember("str" + dc.ColumnName
                                                , BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.DeclaredOnly,
                                                null, obj, null) + "\r\n";
                        }
                    }
                    else
                    {
                        // Without an id only the column list is needed, and str<Column> renders
                        // from unset properties.
                        DataSet ds = ctl.ds(TableName, null);//添加时SQL
                        foreach (DataColumn dc in ds.Tables[0].Columns)
                        {
                            html += (string)ct.InvokeMember("str" + dc.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod
                                                , null, obj, null) + "\r\n";
                        }
                    }
                    subcallback += ul.dicConfig["ext"] + "')";
                    // The two images carry the ids subedit and canceledit.
                    html += "<tr><td colspan=\"3\" align=\"center\"><img src=\"/images/doedit.jpg\" id=\"subedit\"/><img src=\"/images/cancel.jpg\" id=\"canceledit\"/></td>";
                    html += "</table>";
                    write(html);
                }
                else if (showtype == "editadd")
                {
                    string[] allKeys = Request.Form.AllKeys;//获取所有的返回属性参数
                    // The statement starts as an update and is replaced entirely by an insert when
                    // id is "0".
                    string insert = "update [" + TableName + "] set ";
                    if (allKeys.Length != 0)
                    {
                        // An id of "0" means a new record. Column names pass through sqlName, and
                        // values are quoted with ' replaced by ‘. The hit field goes through
                        // sqlId. For example, title=A&hit=x gives insert into [T] (title,hit)
                        // values('A',0).
                        if (id == "0")
                        {
                            string tempq = "(";
                            string tempv = " values(";
                            for (int i = 0; i < allKeys.Length; i++)
                            {
                                tempq += sqlName(allKeys[i].ToString().Trim()) + ",";
                                if (allKeys[i].ToString().Trim() != "hit")
                                    tempv += "'" + Request.Form[i].ToString().Replace("'", "‘") + "',";
                                else
                                    tempv += sqlId(Request.Form[i].ToString()) + ",";
                            }
                            tempq = tempq.Remove(tempq.Length - 1);
                            tempv = tempv.Remove(tempv.Length - 1);
                            tempq += ")";
                            tempv += ")";
                            insert = "insert into [" + TableName + "] "+tempq+tempv;
                        }
                        else
                        {
                            // For an existing record, each posted field becomes name='value'. The
                            // trailing comma is then removed and a where id clause is added. For
                            // example, title=A with id 5 gives update [T] set title='A' where
                            // id=5.
                            for (int i = 0; i < allKeys.Length; i++)
                            {
                                insert += sqlName(allKeys[i].ToString().Trim()) + "='" +Request.Form[i].ToString().Replace("'", "‘")+ "',";
                            }
                            insert = insert.Remove(insert.Length - 1);
                            insert = insert + " where id=" + sqlId(Request.QueryString["id"].ToString());
                        }
                        insert = insert.Replace("http://" + Request.Url.Host, "");
                        // The text returned by Operate becomes the response.
                        write(ul.ld.Operate(CommandType.Text, insert, null));
                    }
                }
                else if (showtype == "del")
                {
                    // An id that is not numeric becomes 0 through sqlId.
                    string delstr = "delete from ["+TableName+"] where id=" + sqlId(id);
                    write(ul.ld.Operate(CommandType.Text, delstr, null));
                }
            }
            else write("网址错误:" + Request.RawUrl);
        }
        /// <summary>
        /// Returns the value as a long in standard form, or "0" when it does not parse. For
        /// example, '007' gives '7' and 'abc' gives '0'.
        /// </summary>
        private static string sqlId(string value)
        {
            long number;
            return long.TryParse(value, out number) ? number.ToString() : "0";
        }
        /// <summary>
        /// Keeps only letters, digits and underscores. For example, 'a-b c' becomes 'abc'.
        /// </summary>
        private static string sqlName(string value)
        {
            return new string(value.Where(ch => char.IsLetterOrDigit(ch) || ch == '_').ToArray());
        }
        /// <summary>
        /// Response.End stops the request after writing, so callers need no return after write.
        /// </summary>
        private void write(string str)
        {
            Response.Write(str);
            Response.End();
        }
    }
}
