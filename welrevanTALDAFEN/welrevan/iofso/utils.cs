/*
 * Static helpers that read, write and delete text files and expand include markers. Encoding names
 * are resolved by Encoding.GetEncoding. RegexString reads the included files as UTF-8.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace welrevan.iofso
{
    /// <summary>
    /// 文件读写工具类
    /// </summary>
    public static class utils
    {
        /// <summary>
        /// 读取文件内容
        /// </summary>
        public static string ReadFile(string path, string encoding)
        {
            return File.ReadAllText(path, Encoding.GetEncoding(encoding));
        }
        /// <summary>
        /// 写入文件,append为true时追加,返回"OK"或错误信息
        /// </summary>
        public static string WriteFile(string text, string path, bool append, string encoding)
        {
            try
            {
                string folder = Path.GetDirectoryName(path);
                // GetDirectoryName returns "" for a bare file name, so no folder is created then;
                // missing parent folders are created before writing.
                if (folder != "" && !Directory.Exists(folder)) Directory.CreateDirectory(folder);
                using (StreamWriter sw = new StreamWriter(path, append, Encoding.GetEncoding(encoding)))
                    sw.Write(text);
                return "OK";
            }
            catch (Exception ex)
            {
                // Failures are returned as the message instead of thrown, so callers compare the
                // result with "OK".
                return ex.Message;
            }
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        public static void deleteFile(string path)
        {
            // A missing file is ignored.
            if (File.Exists(path)) File.Delete(path);
        }
        /// <summary>
        /// 将text中符合pattern的---!!!name!!!---替换为folder下name文件的内容(模板包含)
        /// </summary>
        public static string RegexString(string text, string pattern, string start, string end, string folder)
        {
            return Regex.Replace(text, pattern, delegate(Match m)
            {
                // Each match is assumed to start with start and end with end, and both are cut by
                // length; "---!!!a.htm!!!---" gives "a.htm". A match shorter than both markers
                // together throws.
                string name = m.Value.Substring(start.Length, m.Value.Length - start.Length - end.Length);
                // folder is joined by plain concatenation, so it needs a trailing separator. A
                // missing file is replaced by an empty string, and included text is not scanned
                // again.
                return File.Exists(folder + name) ? ReadFile(folder + name, "utf-8") : "";
            });
        }
    }
}
