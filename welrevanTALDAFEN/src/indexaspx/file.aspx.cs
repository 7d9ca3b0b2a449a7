using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using welrevan.UI;

namespace welrevan._TALDAFEN.indexaspx
{
    public class file : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            int count = Request.Files.Count;
            if (count == 0) return;//没有上传文件
            HttpPostedFile uploadFile = Request.Files[0];
            string uploadpath =Request.Form["uploadpath"]!=null?Request.Form["uploadpath"].ToString().Trim():"";

            string config = Server.MapPath("uploadconfig.xml");

            string str = UI.xinya.upload.uploadImage(config, uploadpath, uploadFile);
            string[] par=str.Split('|');
            Literal li = new Literal();
            li.Text = @"<script>window.parent.LoadIMG('"+par[0].ToString()+"');</script>";
            this.Controls.Clear();
            this.Controls.Add(li);
        }
        private void test(string str)
        {
            Response.Write(str);
            Response.End();
        }
    }
}
