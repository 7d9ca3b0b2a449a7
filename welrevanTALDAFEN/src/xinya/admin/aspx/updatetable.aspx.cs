/*
 * Admin page that rewrites news category values as full category paths. The drop-down lists each
 * distinct nsort_id found in news. The button walks the ancestor chain of the chosen category
 * through nsort and stores the resulting path on every matching news row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using welrevan.Data;
using welrevan.UI.xinya;
using welrevan.UI;
namespace welrevan._TALDAFEN.xinya.admin.aspx
{
    public class updatetable : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.DropDownList ddlUp;
        protected System.Web.UI.WebControls.Button Button1;
        private string _nsort_id = "";
        private welrevan.UI.xinya.utils u;
        protected void Page_Load(object sender, EventArgs e)
        {
            string str = "select nsort_id from [news] group by nsort_id";
            u = new welrevan.UI.xinya.utils();
            DataTable dt=u.ld.ds(CommandType.Text, str, null).Tables[0];
            if (!IsPostBack)//回发时列表项已由视图状态保留
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ddlUp.Items.Add(new System.Web.UI.WebControls.ListItem(dt.Rows[i][0].ToString().Trim(), dt.Rows[i][0].ToString().Trim()));
                }
        }
        /// <summary>
        /// Prepends ,id and then recurses through the nfatherid of that id; the recursion stops
        /// only when a lookup returns no rows. E.g. 7 under 3 under 0 gives ,0,3,7 if nsort has no
        /// row with id 0. Ids must fit in Int16.
        /// </summary>
        private void avrNfatherid(int nfatherid)
        {
            _nsort_id = "," + nfatherid + this._nsort_id;
            string strsql = "select nfatherid from [nsort] where id=" + nfatherid;
            DataTable dt = u.ld.ds(CommandType.Text, strsql, null).Tables[0];
            int count = dt.Rows.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    this.avrNfatherid(Convert.ToInt16(dt.Rows[i][0].ToString().Trim()));
                }
            }
        }
       
        protected void Button1_Click(object sender, EventArgs e)
        {
            string str = "select id from [news] where nsort_id='" + ddlUp.SelectedValue.Replace("'", "''") + "'";
            u = new welrevan.UI.xinya.utils();
            DataTable dt = u.ld.ds(CommandType.Text, str, null).Tables[0];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string _alln = "";
                // Reset for each row because avrNfatherid only prepends.
                this._nsort_id = "";
                // Only the last comma-separated part is used; with no comma, LastIndexOf gives -1,
                // so the whole value is parsed.
                this.avrNfatherid(Convert.ToInt32(ddlUp.SelectedValue.Substring(ddlUp.SelectedValue.LastIndexOf(",") + 1)));//已是完整路径时取最后一级
                _alln += _nsort_id;
                // ,0,3,7 becomes 3,7, which is the stored path.
                _alln = _alln.Replace(",0,","");
                u.ld.Operate(CommandType.Text, "update [news] set nsort_id='" + _alln + "' where id=" + dt.Rows[i][0], null);
            }
            // The converted value is removed from the list before OK is written.
            ddlUp.Items.Remove(new ListItem(ddlUp.SelectedValue, ddlUp.SelectedValue));
            Response.Write("OK");
        }
    }
}
