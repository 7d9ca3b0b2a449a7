/*
 * Writes the answer of the inherited init for the add action of the collector named in the call,
 * then ends the response.
 */
using System;
using welrevan.Caiji;

namespace welrevan._TALDAFEN.caiji.alibabazh
{
    /// <summary>
    /// 记录采集任务,结果交给页面的doaddResult
    /// </summary>
    public class add : webUI
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Write(init("add", "AlibabaZh"));
            Response.End();
        }
    }
}
