using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using welrevan.Common;

namespace welrevan._TALDAFEN.indexaspx
{
    public partial class encdec : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        protected void btnDec_Click(object sender, EventArgs e)
        {
            txtResult.Text = format.Decrypt(txtResult.Text);
        }
        protected void btnEnc_Click(object sender, EventArgs e)
        {
            txtResult.Text = format.Encrypt(txtResult.Text);
        }
        protected void btnMd516_Click(object sender, EventArgs e)
        {
            txtResult.Text = format.Md5(txtResult.Text,16);
        }
        protected void btnMd5_Click(object sender, EventArgs e)
        {
            txtResult.Text = format.Md5(txtResult.Text);
        }
    }
}
