<%@ Application Language="C#" %>
<script runat="server">
    // 网址重写:各部分的入口,以及页面写出的链接(网址+id+扩展名等)交给读取它们的页面
    static readonly string[,] rewrite = {
        { @"^/caiji/?$", "/caiji/aspx/index.aspx" },
        { @"^/user/?$", "/user/aspx/xinya.aspx" },
        { @"^/install/?$", "/install/installaspx/utils.aspx" },
        { @"^/wuliu/?$", "/wuliu/aspx/utils.aspx?optype=index" },
        { @"^/xinya/?$", "/xinya/aspx/xinyaindex.aspx" },
        { @"^/count/?$", "/user/aspx/soft.aspx" },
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
        for (int i = 0; i < rewrite.GetLength(0); i++)
        {
            if (System.Text.RegularExpressions.Regex.IsMatch(path, rewrite[i, 0]))
            {
                Context.RewritePath(System.Text.RegularExpressions.Regex.Replace(path, rewrite[i, 0], rewrite[i, 1]));
                return;
            }
        }
    }
</script>
