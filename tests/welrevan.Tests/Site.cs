/*
 * Gives the tests one HTTP client and database access for the copy of the site started before the
 * tests, found through SITE_URL and SITE_DIR. Get, Post and PostBack all go through Send. Db reads
 * the connection string from the copy's web.config on every call, so the installer tests see their
 * own changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using welrevan.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace welrevan.Tests
{
    /// <summary>
    /// run.sh test 启动的网站副本:SITE_URL 网址,SITE_DIR 目录
    /// </summary>
    static class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8081";
        public static readonly string Dir = Environment.GetEnvironmentVariable("SITE_DIR") ?? "../../../../../.run/test-site";
        /// <summary>
        /// Redirects are not followed, so tests can check the 302 status and its Location. The long
        /// timeout allows for slow installer and backup pages.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromMinutes(3) };

        public static HttpResponseMessage Send(string path, HttpContent content = null, string referer = null, string host = null)
        {
            // A request with content is sent as a POST and one without content as a GET. The call
            // blocks on Result.
            var request = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, Url + path) { Content = content };
            if (referer != null) request.Headers.Referrer = new Uri(referer);
            // Setting Host lets a test reach the host-forwarding rules with any request URL.
            if (host != null) request.Headers.Host = host;
            return client.SendAsync(request).Result;
        }
        public static string Get(string path, string referer = null)
        {
            return Send(path, null, referer).Content.ReadAsStringAsync().Result;
        }
        /// <summary>
        /// 提交表单,pairs 为 名称,值,名称,值...
        /// </summary>
        public static string Post(string path, params string[] pairs)
        {
            return Send(path, new FormUrlEncodedContent(Pairs(pairs))).Content.ReadAsStringAsync().Result;
        }
        static IEnumerable<KeyValuePair<string, string>> Pairs(string[] pairs)
        {
            // Names and values alternate, so an odd count throws when the last name has no value.
            for (int i = 0; i < pairs.Length; i += 2) yield return new KeyValuePair<string, string>(pairs[i], pairs[i + 1]);
        }
        /// <summary>
        /// 页面的回发:带上 html 中的隐藏字段和 pairs
        /// </summary>
        public static string PostBack(string path, string html, params string[] pairs)
        {
            // Only hidden inputs whose attributes come in the order type, name, id, value are
            // found. Their values are HTML-decoded and posted before pairs.
            var fields = Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                .Cast<Match>().SelectMany(m => new[] { m.Groups[1].Value, System.Net.WebUtility.HtmlDecode(m.Groups[2].Value) });
            return Post(path, fields.Concat(pairs).ToArray());
        }
        public static string File(string name)
        {
            return Path.Combine(Dir, name);
        }
        /// <summary>
        /// 网站的数据库,表不存在时经安装程序的 createtable 步骤创建
        /// </summary>
        public static linkData Db()
        {
            string connstr = Regex.Match(System.IO.File.ReadAllText(File("web.config")), "name=\"connstr\" connectionString=\"([^\"]+)\"").Groups[1].Value;
            var ld = new linkData(connstr);
            // An empty database is filled by the installer's createtable step, which must answer
            // OK.
            if (ld.getTables().Length == 0)
                Assert.Equal("OK", Get("/install/installaspx/utils.aspx?optype=createtable"));
            return ld;
        }
        public static string Value(string sql)
        {
            return Db().Select(System.Data.CommandType.Text, sql, null);
        }
    }
}
