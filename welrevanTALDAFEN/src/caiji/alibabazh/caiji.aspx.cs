/*
 * Page code-behind whose load handler does nothing, so the page shows only what its markup
 * defines.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace welrevan._TALDAFEN.caiji.alibabazh
{
    public partial class caiji : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
