/*
 * Builds the pieces of a back-office edit form. ds loads one record by id, or only the table's
 * columns when id is null, and drops the id column in both cases. Each property holds one field
 * value, and the matching str method renders it as a table row with a label, an input and a hint.
 * Callers set the properties first, then call the str methods. Several numeric fields show "0"
 * when left null.
 */
using System;
using System.Data;
using System.Web;

namespace welrevan.UI.xinya
{
    /// <summary>
    /// 后台编辑表单:每个列一个属性和一个str列名()的表单行
    /// </summary>
    public class controls
    {
        /// <summary>
        /// 要编辑的那一行;id为null时不取行,只取列;都不含id列
        /// </summary>
        public DataSet ds(string table, string id)
        {
            utils u = new utils();
            // "where 1=0" returns no rows but still the full column list, which gives an empty
            // schema for a new record.
            DataSet d = id == null
                ? u.ld.ds(CommandType.Text, "select * from [" + table + "] where 1=0", null)
                : u.ld.ds(CommandType.Text, "select * from [" + table + "] where id=@p0", null, Convert.ToInt32(id));
            // DataColumnCollection.Remove throws if the table has no id column; after it, Columns
            // holds only the non-key fields.
            d.Tables[0].Columns.Remove("id");
            return d;
        }
        public string title { get; set; }
        public string shorttitle { get; set; }
        public string keywords { get; set; }
        public string description { get; set; }
        public string content { get; set; }
        public string template { get; set; }
        public string thumpic { get; set; }
        public string fromurl { get; set; }
        public string price { get; set; }
        public string per { get; set; }
        public string guige { get; set; }
        public string nsort_id { get; set; }
        public string sort_id { get; set; }
        public string fatherid { get; set; }
        public string nfatherid { get; set; }
        public string hit { get; set; }
        public string ishide { get; set; }
        public string ordernum { get; set; }
        public string strtitle() { return row("标题", "title", title, ""); }
        public string strshorttitle() { return row("名称", "shorttitle", shorttitle, ""); }
        public string strkeywords() { return row("关键字", "keywords", keywords, ""); }
        public string strdescription() { return row("描述", "description", description, ""); }
        /// <summary>
        /// content goes into a textarea rather than an input, HTML-encoded; null content gives an
        /// empty textarea.
        /// </summary>
        public string strcontent() { return "<tr><td>内容</td><td><textarea name=\"content\" rows=\"8\" cols=\"60\">" + HttpUtility.HtmlEncode(content) + "</textarea></td><td></td></tr>"; }
        public string strtemplate() { return row("模板", "template", template, "空为默认模板"); }
        public string strthumpic() { return row("图片", "thumpic", thumpic, "小图|原图|放大图,多张用逗号隔开"); }
        public string strfromurl() { return row("来源网址", "fromurl", fromurl, ""); }
        public string strprice() { return row("价格", "price", price, ""); }
        public string strper() { return row("单位", "per", per, ""); }
        public string strguige() { return row("规格", "guige", guige, ""); }
        public string strnsort_id() { return row("新闻分类", "nsort_id", nsort_id, "分类id"); }
        /// <summary>
        /// The "?? \"0\"" defaults here and below make a blank form show 0 in numeric fields.
        /// Fields without a default render an empty value when null.
        /// </summary>
        public string strsort_id() { return row("产品分类", "sort_id", sort_id ?? "0", "分类id"); }
        public string strfatherid() { return row("父分类", "fatherid", fatherid ?? "0", "0为顶级"); }
        public string strnfatherid() { return row("父分类", "nfatherid", nfatherid ?? "0", "0为顶级"); }
        public string strhit() { return row("点击", "hit", hit ?? "0", ""); }
        public string strishide() { return row("隐藏", "ishide", ishide ?? "0", "1为隐藏"); }
        public string strordernum() { return row("排序", "ordernum", ordernum ?? "0", ""); }
        /// <summary>
        /// Only value is attribute-encoded; label and note are inserted as written, and every
        /// caller passes fixed text for them.
        /// </summary>
        private static string row(string label, string name, string value, string note)
        {
            return "<tr><td>" + label + "</td><td><input type=\"text\" name=\"" + name + "\" value=\"" + HttpUtility.HtmlAttributeEncode(value) + "\" /></td><td>" + note + "</td></tr>";
        }
    }
}
