namespace welrevan._TALDAFEN.caiji.aspx {
    
    
    /// <summary>
    /// index 的自动生成的类。
    /// </summary>
    /// <remarks>
    /// 自动生成的字段定义。修改字段范围的可访问性可能会更简便。
    /// </remarks>
    public partial class index {
        
        /// <summary>
        /// Head1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段定义。修改为会话状态字段的可访问性。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        
        /// <summary>
        /// form1 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段定义。修改为会话状态字段的可访问性。
        /// </remarks>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        
        /// <summary>
        /// lblGreeting 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段定义。修改为会话状态字段的可访问性。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblGreeting;
    }
}
