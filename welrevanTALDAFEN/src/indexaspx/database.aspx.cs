using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using welrevan.Data;
using welrevan.Common;

namespace welrevan._TALDAFEN.indexaspx
{
    public partial class database : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string path = Server.MapPath("./") + "cc\\";
            if (!System.IO.Directory.Exists(path))
                System.IO.Directory.CreateDirectory(path);
            init(null);
        }
        protected void btnClick(object sender, EventArgs e)
        {
            string type = ((System.Web.UI.WebControls.Button)sender).Text;
            if (type != "查看表结构")
                init(type);
            else
                init(null);
        }
        private void init(string table)
        {
            plh.Controls.Clear();
            string connectionstring = txtDataBase.Text.Trim();
            if (!connectionstring.Contains("server") && !connectionstring.Contains("database"))
                connectionstring = Server.MapPath(connectionstring);
            linkData ld = new linkData(connectionstring);
            string[] tables = ld.getTables();
            for (int i = 0; i < tables.Length; i++)
            {
                Button btn = new Button();
                btn.ID = tables[i];
                btn.Text = tables[i];
                btn.Click += new EventHandler(btnClick);
                plh.Controls.Add(btn);
            }
            Button btn1 = new Button();
            btn1.ID = "checktables";
            btn1.Text = "查看表结构";
            btn1.Click += new EventHandler(btnClick);
            plh.Controls.Add(btn1);
            Literal lit = new Literal();
            lit.Text = "<table border=\"1\"><tr>";
            System.Data.DataTable dt;
            if (table == null)
                dt = ld.dtGetSchemaTables();
            else
                dt = ld.dtGetSchemaTables(table);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                lit.Text += "<td>";
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    lit.Text += dt.Columns[j].ToString() + ":" + dt.Rows[i][j].ToString() + "<br/>";
                }
                lit.Text += "</td>";
            }
            lit.Text += "</tr></table>";
            plh.Controls.Add(lit);

        }
    }
}
