/*
 * Builds the response from init, using the optype query value and a fixed module name, then
 * replaces a placeholder in that output with a generated script block. The script adds two browser
 * functions. addtask opens a dialog for picking a search category, a province or region and a
 * keyword. doadd turns those picks into a templated search address and posts it to add.aspx. The
 * page's own markup is discarded, so the response is only the finished text.
 */
using welrevan.Common;
using welrevan.Caiji;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace welrevan._TALDAFEN.caiji.alibabazh
{
	public partial class utils : webUI
	{
		/// <summary>
		/// Runs on every request, postbacks included; when optype is absent, init receives null.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
		{
			string op = Request.QueryString["optype"];
            string result = init(op, "AlibabaZh");
            // The token must appear exactly as written in init's output; if it is absent, Replace
            // returns the text unchanged and no script is inserted.
            result = result.Replace("---@@@jsfun@@@---", jsfun());
            System.Web.UI.WebControls.Literal control = new Literal();
            control.Text = result;
            // Clearing before adding leaves the Literal as the only control, so no form or page
            // markup surrounds the text.
            this.Controls.Clear();
            this.Controls.Add(control);
		}
        /// <summary>
        /// Returns JavaScript source as a string. The script calls bg, cfDiv, thisHide, doXmlHttp,
        /// doaddResult and $, none of which it defines, so they must already exist on the page.
        /// </summary>
        private string jsfun()
        {
            string txt = "";
            txt += "<script language=\"javascript\" type=\"text/javascript\">\r\n";
            // Copies ext, includepath and thems into global script variables as single-quoted
            // literals.
            txt += "var ext='"+ext+"';var includepath='"+includepath+"';var thems='"+thems+"';\r\n";
            txt += "function addtask() {\r\n";
            txt += "        bg();\r\n";
            txt += "        var id = 'div_add';\r\n";
            txt += "        var str = '<div style=\"border:1px solid #cccccc;height:20px;\">';\r\n";
            // Three quoting layers apply here. C# \\' becomes \' in the script, which becomes a
            // plain ' inside the HTML onclick. The result is thisHide('div_add').
            txt += "        str += '<div style=\"float:left;width:50px;\">新增</div><div style=\"float:right;width:50px;\"><span onclick=\"thisHide(\\'' + id + '\\')\" >隐藏</span></div>';\r\n";
            txt += "        str += '</div>';\r\n";
            txt += "        str += '<div style=\"width:100%;\">';\r\n";
            txt += "        str += '<input type=\"button\" onclick=\"doadd(\\''+id+'\\')\" value=\"增加\" />';\r\n";
            // From here the HTML is built in double-quoted script strings. C# \\\" becomes \" in
            // the script and " in the markup, and C# \\r\\n becomes a line break in the markup.
            txt += "        str += \"<select id=\\\"CType\\\">\\r\\n\";\r\n";
            // Option values are the category segment that doadd places in the search address;
            // selloffer is preselected.
            txt += "        str += \"            <option value=\\\"selloffer\\\" selected=\\\"selected\\\">产品</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"company\\\">公司</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"buyoffer\\\">求购</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"wiki\\\">生意经</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"business\\\">批发直达</option>\\r\\n\";\r\n";
            txt += "        str += \"        </select>\\r\\n\";\r\n";
            txt += "        str += \"        <select id=\\\"selProvince\\\" name=\\\"show_province\\\" onchange=\\\"\\\">\\r\\n\";\r\n";
            // An empty value means all provinces. Region options carry comma-joined province
            // lists, such as '江苏,浙江,上海', which doadd passes on unchanged.
            txt += "        str += \"            <option selected=\\\"selected\\\" value=\\\"\\\">所有省份</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"海外\\\">海外</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"江苏,浙江,上海\\\">江浙沪</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"山东,江苏,安徽,浙江,福建,上海\\\">华东地区</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"广东,广西,海南\\\">华南地区</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"湖北,湖南,河南,江西\\\">华中地区</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"北京,天津,河北,山西,内蒙古\\\">华北地区</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"北京\\\">北京</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"上海\\\">上海</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"天津\\\">天津</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"重庆\\\">重庆</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"浙江\\\">浙江</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"广东\\\">广东</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"福建\\\">福建</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"江苏\\\">江苏</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"安徽\\\">安徽</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"广西\\\">广西</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"贵州\\\">贵州</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"海南\\\">海南</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"河北\\\">河北</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"河南\\\">河南</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"黑龙江\\\">黑龙江</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"湖北\\\">湖北</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"湖南\\\">湖南</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"吉林\\\">吉林</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"江西\\\">江西</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"辽宁\\\">辽宁</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"内蒙古\\\">内蒙古</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"宁夏\\\">宁夏</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"青海\\\">青海</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"山东\\\">山东</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"山西\\\">山西</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"陕西\\\">陕西</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"云南\\\">云南</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"四川\\\">四川</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"甘肃\\\">甘肃</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"新疆\\\">新疆</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"西藏\\\">西藏</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"香港\\\">香港</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"澳门\\\">澳门</option>\\r\\n\";\r\n";
            txt += "        str += \"            <option value=\\\"台湾\\\">台湾</option>\\r\\n\";\r\n";
            txt += "        str += \"        </select>\\r\\n\";\r\n";
            txt += "        str += \"        <input type=\\\"text\\\" id=\\\"txtSerch\\\" />\";\r\n";
            txt += "        str += '</div>';\r\n";
            txt += "        cfDiv(id, str, '30%', '30%', '40%', '40%');\r\n";
            txt += "    }\r\n";
            // doadd finds its inputs by id, so CType, selProvince and txtSerch must match the ids
            // built in addtask.
            txt += "    function doadd(id) {\r\n";
            txt += "        var xmlStr = 'http://search.china.alibaba.com/' + $('CType').value + '/';\r\n";
            txt += "        var key = $('txtSerch').value;\r\n";
            // A blank or whitespace-only keyword stops here with an alert and input focus, and
            // nothing is posted.
            txt += "        if (key.trim() == '') { alert('必须输入要搜索的内容'); $('txtSerch').focus(); return false; }\r\n";
            txt += "        var province = $('selProvince').value;\r\n";
            // The ---@@@key@@@---, ---@@@page@@@--- and ---@@@province@@@--- tokens are left
            // unfilled in the template; the raw key and province are appended separately below.
            txt += "        xmlStr += 'k----@@@key@@@---_s-img_p----@@@page@@@---_cleanCookie-false_filt-y_offset-3_province----@@@province@@@---_n-y.html';\r\n";
            txt += "        xmlStr += '&key=' + key;\r\n";
            txt += "        xmlStr += '&province=' + province;\r\n";
            // The body becomes 'url=' + template + '&key=' + key + '&province=' + province, so key
            // and province follow the url value as further &-separated pairs.
            txt += "        xmlStr = 'url=' + xmlStr;\r\n";
            // The random ctime makes each request address differ. doXmlHttp receives the callback
            // as source text, such as doaddResult("div_add").
            txt += "        var url = 'add.aspx?ctime=' + Math.random();\r\n";
            txt += "        doXmlHttp('post', true, url, xmlStr, 'doaddResult(\"'+id+'\")');\r\n";
            txt += "    }";
            txt += "</script>";
            return txt;
        }
   }
}
