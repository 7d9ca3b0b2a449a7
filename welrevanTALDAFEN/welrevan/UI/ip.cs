/*
 * Shortens the location text from ipscaner to a two-character place name.
 */
using System;
using welrevan.Common;

namespace welrevan.UI
{
    /// <summary>
    /// IP所在地区
    /// </summary>
    public static class ip
    {
        /// <summary>
        /// type为"1"时返回IP所在城市的两个字,同/aspx/ip.aspx?id=1,查不到时为临沂
        /// </summary>
        public static string IpToAddress(string dbpath, string ipaddress, string type)
        {
            ipscaner cs = new ipscaner();
            cs.DataPath = dbpath;
            cs.IP = ipaddress;
            string result = cs.IPLocation().Replace("CZ88.NET", "").Trim();
            // Marks are tried in order and the two characters before the first one found are
            // taken, e.g. 市 at index 5 gives the characters at 3 and 4; a mark at index 0 or 1 is
            // skipped.
            foreach (string mark in new string[] { "市", "区", "县" })
                if (result.IndexOf(mark) >= 2) return result.Substring(result.IndexOf(mark) - 2, 2);
            return result.Contains("省") ? result.Substring(0, 2) : "临沂";
        }
    }
}
