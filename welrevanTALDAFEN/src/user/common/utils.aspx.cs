/*
 * Button clicks run the text in txtInPut through format.Encrypt or format.Decrypt and show the
 * output in lblShow. A third button shows the uploaded file's content type in lblMime.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using welrevan.Common;

namespace welrevan._TALDAFEN.user.common
{
    public partial class utils : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
                lblShow.Text = format.Decrypt("");
        }

        protected void btnEncry_Click(object sender, EventArgs e)
        {
            lblShow.Text = format.Encrypt(txtInPut.Text);
        }

        protected void btnDecry_Click(object sender, EventArgs e)
        {
            lblShow.Text = format.Decrypt(txtInPut.Text);
        }

        protected void btnDoUpload_Click(object sender, EventArgs e)
        {
            // ContentType is the MIME type the browser sent with the file; it is not derived from
            // the file's contents.
            lblMime.Text = fupCheck.PostedFile.ContentType;
        }
    }
}
