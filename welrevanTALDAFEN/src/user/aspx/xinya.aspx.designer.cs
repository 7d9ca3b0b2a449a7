namespace welrevan._TALDAFEN.user.aspx
{
    public partial class xinya
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
