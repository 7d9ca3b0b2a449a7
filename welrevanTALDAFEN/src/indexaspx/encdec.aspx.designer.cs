namespace welrevan._TALDAFEN.indexaspx
{
    public partial class encdec
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox txtResult;
        protected global::System.Web.UI.WebControls.Button btnDec;
        protected global::System.Web.UI.WebControls.Button btnEnc;
        protected global::System.Web.UI.WebControls.Button btnMd516;
        protected global::System.Web.UI.WebControls.Button btnMd5;
    }
}
