/*
 * Saves an uploaded image into a folder taken from an XML config, after checking its extension and
 * size against that config. It then writes two JPEG copies resized to the configured widths. It
 * returns the small, original and zoom URLs joined by "|", or a message when the file is refused.
 * The config root needs ext, maxsize, folder, smallwidth and zoomwidth children.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using System.Xml;

namespace welrevan.UI.xinya
{
    /// <summary>
    /// 按上传配置单保存图片,生成小图和放大图
    /// </summary>
    public static class upload
    {
        /// <summary>
        /// 返回"小图|原图|放大图"的网址,不允许上传时返回原因
        /// </summary>
        public static string uploadImage(string configXmlPath, string uploadpath, HttpPostedFile file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(configXmlPath);
            XmlNode config = doc.DocumentElement;
            string ext = Path.GetExtension(file.FileName).ToLower();
            // Wrapping both sides in pipes matches whole entries only: ".jpg|.png" becomes
            // "|.jpg|.png|", which accepts ".jpg" but not ".jp". A missing extension is refused.
            if (ext == "" || !("|" + config["ext"].InnerText.ToLower() + "|").Contains("|" + ext + "|"))
                return "不允许上传" + ext + "类型的文件";
            // maxsize is in kilobytes; 500 allows up to 512000 bytes.
            if (file.ContentLength > Convert.ToInt32(config["maxsize"].InnerText) * 1024)
                return "文件超过" + config["maxsize"].InnerText + "K";
            // Characters invalid in file names, including path separators, are dropped and ".."
            // removed, leaving one folder name under the configured folder.
            uploadpath = string.Join("", uploadpath.Split(Path.GetInvalidFileNameChars())).Replace("..", "");
            string folder = VirtualPathUtility.AppendTrailingSlash(config["folder"].InnerText + uploadpath);
            string dir = HttpContext.Current.Server.MapPath(folder);
            Directory.CreateDirectory(dir);
            // Millisecond timestamp plus a random number from 1000 to 9998.
            string name = DateTime.Now.ToString("yyyyMMddHHmmssfff") + new Random().Next(1000, 9999);
            file.SaveAs(Path.Combine(dir, name + ext));
            // The saved file is reopened from disk; using releases its file lock once both copies
            // exist.
            using (Image img = Image.FromFile(Path.Combine(dir, name + ext)))
            {
                save(img, Convert.ToInt32(config["smallwidth"].InnerText), Path.Combine(dir, name + "_s.jpg"));
                save(img, Convert.ToInt32(config["zoomwidth"].InnerText), Path.Combine(dir, name + "_z.jpg"));
            }
            return folder + name + "_s.jpg|" + folder + name + ext + "|" + folder + name + "_z.jpg";
        }
        private static void save(Image img, int width, string path)
        {
            // Keeps the aspect ratio with integer math, multiplying before dividing; 800x600 at
            // width 200 gives 150, and the result is at least 1.
            int height = Math.Max(1, img.Height * width / img.Width);
            using (Bitmap bmp = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.DrawImage(img, 0, 0, width, height);
                // Both copies are JPEG whatever the source format, so the names end in .jpg.
                bmp.Save(path, ImageFormat.Jpeg);
            }
        }
    }
}
