using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using welrevan.Common;

namespace welrevan._TALDAFEN.indexaspx
{
    public class upload : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.Files.Count > 0)
            {
                string result = "";
                string type = Request.Form["typehidden"] != null ? Request.Form["typehidden"].ToString() : "icon";
                if (webconfig.getConfig(type) != null)
                {
                    
                    string uploadpath = Request.Form["uploadpath"] != null ? Request.Form["uploadpath"].ToString().Trim() : "";

                    type = Server.MapPath(webconfig.getConfig(type));

                    for (int i = 0; i < Request.Files.Count; i++)
                        if (Request.Files[i].ContentLength != 0)
                            result += UI.xinya.upload.uploadImage(type, uploadpath, Request.Files[i]) + ",";
                    result = result != "" ? "OK" + result.Remove(result.Length - 1) : "NO";
                    this.Controls.Clear();
                    Response.Write(result);
                }
                else
                    throw new Exception("上传配置单出错：找不到配置单");
            }
        }
    }
}
