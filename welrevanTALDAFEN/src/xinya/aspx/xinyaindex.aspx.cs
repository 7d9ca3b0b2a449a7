/*
 * Serves first (non-postback) requests by choosing a database row from the url query value,
 * copying its fields into the config dictionary, and rendering an HTML template with them.
 * Page_Load picks the row. With no url it loads a fixed [daohang] entry. The value "demo" writes
 * one row's fromurl and ends the response. Any other value is mapped by u.tableName to a table
 * queried by id, with a per-type default template and breadcrumb trail. makeFile then reads the
 * template, fills ---$$$key$$$--- placeholders from u.dicConfig, and runs placeholders that
 * contain parentheses as public methods of the utils type. The finished text replaces the page's
 * controls as one Literal.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using welrevan.Data;
using welrevan.Common;
using welrevan.UI;
using System.Data;

namespace welrevan._TALDAFEN.xinya.aspx
{
    public partial class xinyaindex : System.Web.UI.Page
    {
        /// <summary>
        /// Created in Page_Load and read again by makeFile for the configuration and for
        /// reflection, so makeFile can only run after Page_Load has set it.
        /// </summary>
        private UI.xinya.utils u;
        private string ext, thems, tableName, url;
        /// <summary>
        /// Both feed makeFile's $$$id$$$, $id$ and $fatherid$ substitutions; fatherid stays 0
        /// unless the news-article branch sets it.
        /// </summary>
        private int id, fatherid;
        private string sql;
        private Dictionary<string, string> dic;
        private string includepath;
        private Dictionary<string, string> config;
        protected void Page_Load(object sender, EventArgs e)
        {

            // Postbacks skip all work and render nothing beyond the page's own markup.
            if (!IsPostBack)
            {
                u = new UI.xinya.utils();
                config = u.dicConfig;
                thems = config["thems"];
                ext = config["ext"];
                includepath = config["includepath"];
                // Opens the breadcrumb table; each branch below appends its own cells and closes
                // the table.
                config["currentpath"] = "<table><tr><td>当前位置:<td><a href=\"\">" + u.dicConfig["webtitle"] + "</a></td><td class=\"spacer\"><img src=\"" + includepath + "templates/" + thems + "/images/c-sep.gif\"></td>";
                if (Request.QueryString["url"] == null)
                {
                    // With no url parameter, the fixed row id=2 of [daohang] supplies the page
                    // text and template.
                    dic = u.dicColNameRows("select * from [daohang] where id=2 and ishide='0'");
                    config["title"] = dic["title"];
                    config["template"] = dic["template"];
                    config["keywords"] = dic["keywords"];
                    config["description"] = dic["description"];
                    config["content"] = dic["content"];
                    config["currentpath"] += "<td>" + dic["shorttitle"] + "</td></tr></table>";
                    makeFile();
                    return;
                }

                url = Request.QueryString["url"].Trim();
                if (url == "demo")
                {
                    int demoId;
                    int.TryParse(Request.QueryString["id"], out demoId);
                    // TryParse leaves demoId at 0 when id is missing or not numeric, so the query
                    // still has a number after "id=".
                    dic = u.dicColNameRows("select id,fromurl from [" + u.tableName(Request.QueryString["table"]) + "] where id=" + demoId);
                    if (dic["id"] != null)
                        Response.Write(dic["fromurl"]);
                    else
                        Response.Write("错误的id");
                    // Response.End stops the request here, so the demo branch never reaches the
                    // table lookup below.
                    Response.End();
                }
                tableName = u.tableName(url);
                // A url that u.tableName does not map (null) ends in the exception at the bottom
                // instead of rendering.
                if (tableName != null)
                {
                    sql = "select * from";
                    sql += " [" + tableName + "] where";
                    // Convert.ToInt32 gives 0 for a missing id and throws on non-numeric text.
                    id = Convert.ToInt32(Request.QueryString["id"]);
                    if (url == "p")//如果是产品
                    {
                        sql += " id=" + id + " and ishide='0'";
                        dic = u.dicColNameRows(sql);
                        //以下为页面共用接口
                        config["title"] = dic["title"];
                        config["keywords"] = dic["keywords"];
                        config["description"] = dic["description"];
                        config["content"] = dic["content"];
                        config["shorttitle"] = dic["shorttitle"];
                        string _thumpic = "";
                        // thumpic holds comma-separated entries of the form small|origin|zoom. For
                        // example, "a|b|c,d|e|f" yields two arrPic.push lines, and every entry
                        // needs all three parts or picParts[2] throws.
                        if (dic["thumpic"] != "")
                        {
                            string[] arrProductImage = dic["thumpic"].Split(',');
                            for (int i = 0; i < arrProductImage.Length; i++)
                            {
                                string[] picParts = arrProductImage[i].ToString().Split('|');
                                _thumpic += "arrPic.push({ smallPic: \"" + picParts[0].ToString() + "\", originPic: \"" + picParts[1].ToString() + "\",zoomPic: \"" + picParts[2].ToString() + "\" });\r\n";
                            }
                        }
                        config["thumpic"] = _thumpic;
                        string s = "";
                        string sname = dic["shorttitle"];
                        s += "产品名称:<font>" + sname + "</font><br/>";
                        // An empty price shows 0; otherwise the suggested retail price is price
                        // times 1.5. For example, "10" gives 15.
                        double spriceMarket = (dic["price"]=="")?0:Convert.ToDouble(dic["price"]) * 1.5;
                        s += "建议零售:<font>￥" + spriceMarket + "</font>/" + dic["per"] + "<br />";
                        s += "我的价格:<br />";
                        s += "至<span id=\"ip\"></span>:<br />";
                        s += "规&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;格:" + dic["guige"] + "<br />";
                        s += "<div class=\"goumai\"><ul><li>我&nbsp;要&nbsp;买:<input type=\"text\" id=\"dinggou\" value=\"1\"/>" + dic["per"] + "</li>";
                        s += "<li><div class=\"a\" id=\"buyit\" title=\"马上购买\"></div><div class=\"b\" id=\"buycar\" title=\"放入购物车\"></div></li></ul></div>";
                        config["pdetails"] = s;
                        // An empty template column falls back to the product-details template; the
                        // other branches do the same with their own defaults.
                        config["template"] = dic["template"] == "" ? "pdetails.htm.aspx" : dic["template"];

                    }
                    else if (url == "psort")//如果是产品分类
                    {
                        dic = u.dicColNameRows(sql + " id=" + id + " and ishide='0'");
                        //以下为页面共用接口
                        config["title"] = dic["title"];
                        config["keywords"] = dic["keywords"];
                        config["description"] = dic["description"];
                        config["content"] = dic["content"];
                        string _template = "plist.htm.aspx";

                        if (dic["template"] != "")
                            _template = dic["template"];
                        config["template"] = _template;
                        config["currentpath"] += "<td>" + dic["shorttitle"] + "</a></td></tr></table>";
                        // The demo link is shown only when fromurl is set; its span id joins url
                        // and id, for example "demopsort7".
                        if (dic["fromurl"] != "")
                        {
                            config["demo"] = "<br/><span id=\"demo" + url + id + "\" style=\"cursor:pointer;\">在线演示地址</span>&nbsp;&nbsp;<span class=\"demo\"></span>";
                        }
                        else
                            config["demo"] = "";
                    }
                    else if (url == "nsort")//如果是新闻分类
                    {
                        dic = u.dicColNameRows(sql + " id=" + id + " and ishide='0'");
                        //以下为页面共用接口
                        config["title"] = dic["title"];
                        config["keywords"] = dic["keywords"];
                        config["description"] = dic["description"];
                        config["template"] = dic["template"] == "" ? "nlist.htm.aspx" : dic["template"];
                        config["currentpath"] += "<td>" + dic["shorttitle"] + "</a></td></tr></table>";
                    }
                    else if (url == "n")//如果是新闻正文
                    {
                        sql += " id=" + id + " and ishide='0'";
                        dic = u.dicColNameRows(sql);
                        //以下为页面共用接口
                        config["title"] = dic["title"];
                        config["keywords"] = dic["keywords"];
                        config["description"] = dic["description"];
                        config["content"] = dic["content"];
                        config["shorttitle"] = dic["shorttitle"];
                        if (dic["fromurl"] != "")
                            config["fromurl"] = "转自:" + dic["fromurl"];
                        else
                            config["fromurl"] = "";
                        // The displayed count is the stored hit plus one, matching the increment
                        // written back by the update below.
                        config["hit"] = (Convert.ToInt32(dic["hit"]) + 1).ToString();
                        // nsort_id is a comma-separated path, and its last element is the direct
                        // parent category. For example, "1,5,12" gives fatherid 12, and a value
                        // without commas is parsed whole.
                        fatherid = Convert.ToInt32(dic["nsort_id"].Substring(dic["nsort_id"].LastIndexOf(",") + 1));
                        if (dic["template"] == "")
                            config["template"] = "ndetails.htm.aspx";
                        else
                            config["template"] = dic["template"];
                        // Reuses dic for the parent category so the breadcrumb can link back to
                        // it; the article row itself is no longer needed after this point.
                        dic = u.dicColNameRows("select id,shorttitle from [nsort] where id=" + fatherid + " and ishide='0'");
                        config["currentpath"] += "<td><a href=\"nsort" + dic["id"] + ext + "\">" + dic["shorttitle"] + "</a></td><td class=\"spacer\"><img src=\"" + includepath + "templates/" + thems + "/images/c-sep.gif\"></td><td>正文</td></tr></table>";
                        // The stored hit counter is raised on each article view that reaches this
                        // line.
                        u.ld.Operate(CommandType.Text, "update [" + tableName + "] set hit=hit+1 where id=" + id, null);//增加点击
                    }
                    else if (url == "common")//如果是普通内容公告、活动
                    {
                        sql += " id=" + id + " and ishide='0'";
                        dic = u.dicColNameRows(sql);
                        //以下为页面共用接口
                        config["title"] = dic["title"];
                        config["keywords"] = dic["keywords"];
                        config["description"] = dic["description"];
                        config["content"] = dic["content"];
                        string _template = "common.htm.aspx";
                        if (dic["template"] != "")
                            _template = dic["template"];
                        config["template"] = _template;
                        config["currentpath"] += "<td>" + dic["shorttitle"] + "</td></tr></table>";
                    }
                    makeFile();
                    return;
                }
                else
                    throw new Exception("网址出错");

            }
            return;
        }




        /// <summary>
        /// 渲染模板并输出到页面
        /// </summary>
        private void makeFile()
        {
            // Template files live under includepath/templates/<thems>/templates/, and
            // config["template"] names the file within that folder.
            string tPath = Server.MapPath(includepath + "templates/" + thems + "/templates/");
            string str = welrevan.iofso.utils.ReadFile(tPath + config["template"], "utf-8");
            str = welrevan.iofso.utils.RegexString(str, @"---!!!\S+!!!---", "---!!!", "!!!---", tPath);
            // Every occurrence of the plain word "pagetype" in the template becomes the url value,
            // and $$$id$$$ becomes the numeric id.
            str = str.Replace("pagetype", url);
            str = str.Replace("$$$id$$$", id.ToString());
            foreach (KeyValuePair<string, string> item in u.dicConfig)
            {
                // Each configuration value is HTML-decoded before it replaces its ---$$$key$$$---
                // token.
                str = str.Replace("---$$$" + item.Key + "$$$---", Server.HtmlDecode(item.Value));

            }
            //替换所有页面元素
            if (str.Contains("---$$$"))//如果有需要替换的
            {
                ArrayList arrInclude = new ArrayList();
                // The loop collects the name between each opener and the next closer, stopping
                // once the next opener is the last one. For example, "---$$$a()$$$-- x
                // ---$$$b()$$$---" adds "a()" in the loop and "b()" below.
                for (int i = 0; str.IndexOf("---$$$", i) != str.LastIndexOf("---$$$"); )
                {
                    int start = str.IndexOf("---$$$", i) + 6;
                    int length = str.IndexOf("$$$---", i) - start;
                    arrInclude.Add(str.Substring(start, length));
                    i = str.IndexOf("$$$---", i) + 1;
                }
                // The final placeholder is taken separately because the loop condition excludes
                // it, which also covers a template with a single placeholder.
                int start1 = str.LastIndexOf("---$$$") + 6;
                int length1 = str.LastIndexOf("$$$---") - start1;
                arrInclude.Add(str.Substring(start1, length1));
                string[] include = ((string[])arrInclude.ToArray(typeof(string)));
                Type type = u.GetType();
                // CreateInstance with no arguments builds a new instance of u's type through its
                // parameterless constructor, and every method call below runs on that new object,
                // not on u.
                object obj = type.InvokeMember(null, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance, null, null, null);
                for (int i = 0; i < include.Length; i++)
                {
                    string name = include[i].ToString().Trim();
                    // Names without "(" are skipped, so their tokens remain in the output
                    // unchanged.
                    if (name.Contains("("))//如果是方法
                    {
                        string MethodName = name.Substring(0, name.IndexOf("("));//方法名称
                        // Removes the method name, then the placeholders and parentheses, leaving
                        // only the argument text. For example, "list($id$)" with id 7 becomes "7".
                        string Params = name.Replace(MethodName, "");//方法参数
                        Params = Params.Replace("$fatherid$", fatherid.ToString());
                        Params = Params.Replace("$id$", id.ToString());
                        Params = Params.Replace("(", "");
                        Params = Params.Replace(")", "");
                        // Methods are looked up as public instance methods and their result is
                        // cast to string, so each called method must return a string.
                        if (Params.Trim() == "")//如果无传参
                            str = str.Replace("---$$$" + name + "$$$---", (string)type.InvokeMember(MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, obj, null));//执行类的方法，无参数
                        else//如果有传参
                        {
                            // Each argument is passed as a string if it contains a double quote,
                            // otherwise as an int; the quote characters are kept in the string.
                            // For example, 3,"x" passes 3 and "\"x\"".
                            if (Params.Trim().Contains(","))//如果多参数
                            {
                                string[] para = Params.Trim().Split(',');
                                // Comma-separated lists of any length other than two or three
                                // leave the placeholder unreplaced.
                                if (para.Length == 2)
                                {
                                    object para1 = (para[0].ToString().Contains("\"")) ? (object)para[0].ToString() : Convert.ToInt32(para[0].ToString());
                                    object para2 = (para[1].ToString().Contains("\"")) ? (object)para[1].ToString() : Convert.ToInt32(para[1].ToString());
                                    str = str.Replace("---$$$" + name + "$$$---", (string)type.InvokeMember(MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, obj, new object[] { para1, para2 }));//执行类的方法，两个参数
                                }
                                else if (para.Length == 3)
                                {
                                    object para1 = (para[0].ToString().Contains("\"")) ? (object)para[0].ToString() : Convert.ToInt32(para[0].ToString());
                                    object para2 = (para[1].ToString().Contains("\"")) ? (object)para[1].ToString() : Convert.ToInt32(para[1].ToString());
                                    object para3 = (para[2].ToString().Contains("\"")) ? (object)para[2].ToString() : Convert.ToInt32(para[2].ToString());


                                    str = str.Replace("---$$$" + name + "$$$---", (string)type.InvokeMember(MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, obj, new object[] { para1, para2, para3 }));//执行类的方法，三个参数
                                }
                            }
                            else//如果只有一个参数
                            {
                                // A quoted single argument is passed as the raw text, quotes
                                // included; any other single argument must parse as an int or
                                // Convert.ToInt32 throws.
                                if (Params.Contains("\""))
                                {
                                    str = str.Replace("---$$$" + name + "$$$---", (string)type.InvokeMember(MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, obj, new object[] { Params }));//执行类的方法，字符串参数
                                }
                                else
                                {
                                    str = str.Replace("---$$$" + name + "$$$---", (string)type.InvokeMember(MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, obj, new object[] { Convert.ToInt32(Params) }));//执行类的方法，整数参数
                                }
                            }
                        }
                    }
                }
            }
            // Empties the last row fetched by Page_Load once the template no longer needs it.
            dic.Clear();
            // Removing the existing controls leaves the generated Literal as the page's only
            // output.
            this.Controls.Clear();
            // Appends an HTML comment stamped with the server's local time at render.
            str += "<!--本页面由[示例网络down.taldafen.example][示例网络成就生意]物流系统自动生成于" + DateTime.Now.ToString() + "-->";
            Literal ltl = new Literal();
            ltl.Text = str;
            this.Controls.Add(ltl);
        }
    }
}
