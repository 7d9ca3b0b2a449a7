/*
 * Serves a page whose Page_Load does nothing, so the page renders only its markup.
 */
using System;
using welrevan.Data;
using System.Data.SqlClient;
using System.Web.UI;

namespace welrevan._TALDAFEN.indexaspx
{
    public partial class shuangseqiu : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
