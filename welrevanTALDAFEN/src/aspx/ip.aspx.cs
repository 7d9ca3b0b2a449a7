/*
 * Looks up the caller's IP address in a location data file through ipscaner and sends the result
 * as the entire response. On first load, a fixed marker is stripped from the location text and the
 * text is trimmed. The id query value 0, 1 or 2 then cuts the text to a two-character province,
 * city or district name; any other id, or none, keeps the full text.
 */
using System;
using welrevan.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using welrevan.Common;

namespace welrevan._TALDAFEN.aspx
{
    public partial class ip : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ipscaner cs = new ipscaner();
                string ipaddress = Request.UserHostAddress;
                cs.DataPath = Server.MapPath(webconfig.getConfig("ipconfig"));
                cs.IP = ipaddress;
                string result = cs.IPLocation();
                result = result.Replace("CZ88.NET", "");
                result = result.Trim();
                if (Request.QueryString["id"] != null)
                {
                    string id = Request.QueryString["id"].ToString();
                    if (id == "0") 
                    {
                        // Any of the four markers keeps the first two characters, so '山东省临沂市兰山区'
                        // gives '山东'; text with none of them falls back to '山东'.
                        if (result.Contains("省")) result = result.Substring(0,2);
                        else if(result.Contains("市")) result = result.Substring(0,2);
                        else if (result.Contains("区") || result.Contains("县")) result = result.Substring(0,2);
                        else result = "山东";

                    }
                    else if (id == "1") 
                    {
                        // Checks 市, then 区, then 县, and takes the two characters before the first
                        // one found; the >= 2 test keeps the start index non-negative. In
                        // '山东省临沂市兰山区', 市 is at index 5, so Substring(3, 2) gives '临沂'.
                        if(result.IndexOf("市") >= 2) result = result.Substring(result.IndexOf("市") - 2, 2);
                        else if (result.IndexOf("区") >= 2) result = result.Substring(result.IndexOf("区") - 2, 2);
                        else if (result.IndexOf("县") >= 2) result = result.Substring(result.IndexOf("县") - 2, 2);
                        else if (result.Contains("省")) result = result.Substring(0, 2); else result = "临沂";
                    }
                    else if (id == "2") 
                    {
                        // Same scheme with 区 checked first: in the same text 区 is at index 8, so
                        // Substring(6, 2) gives '兰山'.
                        if(result.IndexOf("区") >= 2) result = result.Substring(result.IndexOf("区") - 2, 2);
                        else if(result.IndexOf("县") >= 2) result = result.Substring(result.IndexOf("县") - 2, 2);
                        else if(result.IndexOf("市") >= 2) result = result.Substring(result.IndexOf("市") - 2, 2);
                        else if (result.Contains("省")) result = result.Substring(0, 2); else result = "兰山";
                    }
                }
                // Removing every control drops the page markup, so only the location text is sent.
                this.Controls.Clear();
                Literal label = new Literal();
                label.Text = result;
                this.Controls.Add(label);
            }
        }
    }
}
