namespace welrevan._TALDAFEN.user.common {
    
    
    /// <summary>
    /// utils 的自动生成的类。
    /// </summary>
    /// <remarks>
    /// 自动生成的字段定义。修改字段范围的可访问性可能会更简便。
    /// </remarks>
    public partial class utils {
        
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
        /// txtInPut 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段定义。修改为会话状态字段的可访问性。
        /// </remarks>
        protected global::System.Web.UI.WebControls.TextBox txtInPut;
        
        /// <summary>
        /// btnEncry 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段定义。修改为会话状态字段的可访问性。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button btnEncry;
        
        /// <summary>
        /// btnDecry 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段定义。修改为会话状态字段的可访问性。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button btnDecry;
        
        /// <summary>
        /// lblShow 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段定义。修改为会话状态字段的可访问性。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblShow;
        
        /// <summary>
        /// fupCheck 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段定义。修改为会话状态字段的可访问性。
        /// </remarks>
        protected global::System.Web.UI.WebControls.FileUpload fupCheck;
        
        /// <summary>
        /// btnDoUpload 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段定义。修改为会话状态字段的可访问性。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Button btnDoUpload;
        
        /// <summary>
        /// lblMime 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段定义。修改为会话状态字段的可访问性。
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label lblMime;
    }
}
