namespace welrevan._TALDAFEN.indexaspx
{
    public partial class database
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox txtDataBase;
        protected global::System.Web.UI.WebControls.PlaceHolder plh;
    }
}
