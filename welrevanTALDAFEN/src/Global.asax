<%@ Application Language="C#" %>
<script runat="server">
    // 网站根目录和各部分的入口:转到该部分的首页,页面写出的相对链接才能在它的目录下找到
    static readonly string[,] entry = {
        { @"^/$", "/aspx/index.aspx" },
        { @"^/caiji/?$", "/caiji/aspx/index.aspx" },
        { @"^/user/?$", "/user/aspx/xinya.aspx" },
        { @"^/install/?$", "/install/installaspx/utils.aspx" },
        { @"^/wuliu/?$", "/wuliu/aspx/utils.aspx?optype=index" },
        { @"^/xinya/?$", "/xinya/aspx/xinyaindex.aspx" },
        { @"^/count/?$", "/user/aspx/soft.aspx" },
    };
    // 网址重写:页面写出的链接(网址+id+扩展名等)交给读取它们的页面
    static readonly string[,] rewrite = {
        { @"^/xinya/aspx/(p|psort|n|nsort|common)(\d+)\.aspx$", "/xinya/aspx/xinyaindex.aspx?url=$1&id=$2" },
        { @"^(/user/xinya/userxinyaindex/)submit/([a-z]+)\.aspx$", "$1utils.aspx?optype=editadd&url=$2" },
        { @"^(/user/xinya/userxinyaindex/)submit/([a-z]+)/(\d+)\.aspx$", "$1utils.aspx?optype=editadd&url=$2&id=$3" },
        { @"^(/user/xinya/userxinyaindex/)([a-z]+)/(\d+)\.aspx$", "$1list.aspx?url=$2&id=$3" },
        { @"^(/user/xinya/userxinyaindex/)([a-z]+)(\d+)-(\d+)\.aspx$", "$1list.aspx?url=$2&id=$3&page=$4" },
        { @"^(/user/xinya/userxinyaindex/)([a-z]+)(\d+)\.aspx$", "$1list.aspx?url=$2&page=$3" },
    };
    void Application_BeginRequest(object sender, EventArgs e)
    {
        string path = Request.Path;
        string target = forward();
        if (target != null)//转发的域名:路径P由目标目录的/目标/P提供,根目录为该部分的首页
        {
            if (path == "/")
            {
                path = target + "/";
                for (int i = 0; i < entry.GetLength(0); i++)
                    if (entry[i, 1].StartsWith(target + "/")) { path = entry[i, 1]; break; }
                if (path.LastIndexOf('/') > target.Length) { redirect(path.Substring(target.Length)); return; }
            }
            else path = target + path;
        }
        else
        {
            for (int i = 0; i < entry.GetLength(0); i++)
            {
                if (System.Text.RegularExpressions.Regex.IsMatch(path, entry[i, 0])) { redirect(entry[i, 1]); return; }
            }
        }
        for (int i = 0; i < rewrite.GetLength(0); i++)
        {
            if (System.Text.RegularExpressions.Regex.IsMatch(path, rewrite[i, 0]))
            {
                path = System.Text.RegularExpressions.Regex.Replace(path, rewrite[i, 0], rewrite[i, 1]);
                break;
            }
        }
        if (path != Request.Path) Context.RewritePath(path);
    }
    // 域名的第一段是hosttranlist(名称|目标目录,逗号分隔)里的名称时,返回"/目标目录",否则为null
    string forward()
    {
        string name = Request.Url.Host.Split('.')[0];
        string list = new welrevan.Common.webconfig("/").GetConnectionString("hosttranlist") ?? "";
        foreach (string item in list.Split(','))
        {
            string[] pair = item.Split('|');
            if (pair.Length == 2 && pair[0] == name) return "/" + pair[1].Trim('/');
        }
        return null;
    }
    // 相对于本站的地址,浏览器按它请求的域名转去(Response.Redirect会写成服务器自己的地址)
    void redirect(string url)
    {
        Response.StatusCode = 302;
        Response.RedirectLocation = url;
        Context.ApplicationInstance.CompleteRequest();
    }
</script>
