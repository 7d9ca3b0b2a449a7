/*
 * Builds absolute links for the page's markup: webUrl turns a path into a URL on the current host,
 * or into a subdomain of it when the path is listed in the hosttranlist setting.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using welrevan;
using welrevan.UI;
namespace welrevan._TALDAFEN.aspx
{
    public class index : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        public string webUrl(string str)
        {
            string thisurl="http://"+Request.Url.Authority+"/"+str;
            Common.webconfig myconfig=new  Common.webconfig("/");
            string[] tranlist=myconfig.GetConnectionString ("hosttranlist").Split (',');
            foreach (string item in tranlist)
            {
                if (item.Split('|')[0] == str)
                {
                    thisurl = Request.Url.Host;

                    if (thisurl.LastIndexOf(".") == thisurl.IndexOf(".")) thisurl = "http://" + str + "." + thisurl;
                    else thisurl = "http://" + str + thisurl.Substring(thisurl.IndexOf("."));
                    break;
                }
            }
            return thisurl;
        }
    }
}
