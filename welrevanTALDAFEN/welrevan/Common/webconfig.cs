/*
 * Reads and writes the connectionStrings and appSettings entries of the web.config in one virtual
 * folder. Reads walk from that folder up through its parents to the application root and return
 * the first matching entry. GetConnectionString decrypts that value when the isencrypt value found
 * the same way is 1. Writes only touch the folder's own web.config, creating the file, section or
 * entry as needed.
 */
using System;
using System.IO;
using System.Web;
using System.Xml;

namespace welrevan.Common
{
    /// <summary>
    /// 读写某个目录的web.config:连接字符串和appSettings,本目录没有的值向上级目录查找
    /// </summary>
    public class webconfig
    {
        private string folder;//虚拟目录,以"/"结尾
        public webconfig(string path)
        {
            // A ~ path is normalised to start with ~/ and made app-absolute, e.g. in a root
            // application ~admin/ and ~/admin/ both become /admin/, and ~ becomes /.
            folder = VirtualPathUtility.ToAbsolute(path.StartsWith("~") ? "~/" + path.Substring(1).TrimStart('/') : path);
            if (!folder.EndsWith("/")) folder += "/";
        }
        private static string fileOf(string folder)
        {
            return Path.Combine(HttpContext.Current.Server.MapPath(folder), "web.config");
        }
        private static XmlDocument load(string file)
        {
            XmlDocument doc = new XmlDocument();
            // Keeps the file's spacing when modify saves it back.
            doc.PreserveWhitespace = true;
            if (File.Exists(file)) doc.Load(file);
            else doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<configuration>\r\n</configuration>");
            return doc;
        }
        /// <summary>
        /// 保存的原值(不解密)
        /// </summary>
        public string GetOraConnString(string name)
        {
            // Each pass moves up one folder, e.g. /app/a/b/ then /app/a/ then /app/, stopping
            // after the application root given by format.realpath.
            for (string f = folder; f != null; f = f == format.realpath ? null : VirtualPathUtility.GetDirectory(f.TrimEnd('/')))
            {
                string file = fileOf(f);
                if (!File.Exists(file)) continue;
                XmlDocument doc = load(file);
                // Within one file a connection string wins over an appSetting of the same name,
                // and a nearer folder wins over its parents.
                XmlElement node = (XmlElement)doc.SelectSingleNode("/configuration/connectionStrings/add[@name='" + name + "']");
                if (node != null) return node.GetAttribute("connectionString");
                node = (XmlElement)doc.SelectSingleNode("/configuration/appSettings/add[@key='" + name + "']");
                if (node != null) return node.GetAttribute("value");
            }
            return null;
        }
        /// <summary>
        /// isencrypt为1时解密后的值
        /// </summary>
        public string GetConnectionString(string name)
        {
            string value = GetOraConnString(name);
            // IsEncrypt and EncryptString are looked up through the folder chain too, so this
            // reads the files again.
            if (value != null && IsEncrypt == "1")
                value = format.Decrypt(value, format.Md5(EncryptString, 16));
            return value;
        }
        public string IsEncrypt
        {
            get { return GetOraConnString("isencrypt"); }
        }
        public string EncryptString
        {
            get { return GetOraConnString("encryptstring"); }
        }
        public void ModifyConnectionString(string name, string value)
        {
            modify("connectionStrings", "name", "connectionString", name, value);
        }
        public void ModifyAppSetting(string name, string value)
        {
            modify("appSettings", "key", "value", name, value);
        }
        private void modify(string section, string keyname, string valuename, string name, string value)
        {
            string file = fileOf(folder);
            XmlDocument doc = load(file);
            // The section is only searched directly under configuration; a new one is put first.
            XmlNode parent = doc.DocumentElement.SelectSingleNode(section);
            if (parent == null)
                parent = doc.DocumentElement.PrependChild(doc.CreateElement(section));
            // An existing entry is updated in place; otherwise a new add element is appended.
            XmlElement node = (XmlElement)parent.SelectSingleNode("add[@" + keyname + "='" + name + "']");
            if (node == null)
            {
                node = doc.CreateElement("add");
                node.SetAttribute(keyname, name);
                parent.AppendChild(node);
            }
            node.SetAttribute(valuename, value);
            // Each call loads and saves the file once.
            doc.Save(file);
        }
        /// <summary>
        /// 当前请求所在目录的设置值,没有时为null
        /// </summary>
        public static string getConfig(string name)
        {
            // The folder of the current request path, e.g. /app/a/page.aspx gives /app/a/.
            return new webconfig(VirtualPathUtility.GetDirectory(HttpContext.Current.Request.Path)).GetConnectionString(name);
        }
    }
}
