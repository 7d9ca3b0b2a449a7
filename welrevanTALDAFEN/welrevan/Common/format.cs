/*
 * Provides DES encryption and decryption to hex strings, MD5 hex digests, and the application's
 * virtual root path. Encrypt and Decrypt both build their cipher through create, so text only
 * decrypts with the same key string it was encrypted with. The one-argument overloads use the
 * class's fixed default key. Md5 with length 16 is what other classes use to turn a stored setting
 * into a key string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace welrevan.Common
{
    /// <summary>
    /// 加密解密、MD5等格式化工具
    /// </summary>
    public static class format
    {
        /// <summary>
        /// Used by the one-argument Encrypt and Decrypt overloads.
        /// </summary>
        private const string defaultKey = "welrevan";
        /// <summary>
        /// 网站的应用程序路径,以"/"结尾
        /// </summary>
        public static string realpath
        {
            get
            {
                string path = HttpRuntime.AppDomainAppVirtualPath ?? "/";
                // e.g. an application at /shop gives /shop/, and the root stays /.
                return path.EndsWith("/") ? path : path + "/";
            }
        }
        public static string Encrypt(string s)
        {
            return Encrypt(s, defaultKey);
        }
        /// <summary>
        /// DES加密,密钥取key的MD5前8位,结果为大写十六进制
        /// </summary>
        public static string Encrypt(string s, string key)
        {
            using (DES des = create(key))
            {
                // null encrypts like an empty string.
                byte[] input = Encoding.UTF8.GetBytes(s ?? "");
                byte[] output = des.CreateEncryptor().TransformFinalBlock(input, 0, input.Length);
                // Each byte becomes two hex digits with no separator, and DES pads to whole 8-byte
                // blocks, so an empty input gives 16 characters.
                return BitConverter.ToString(output).Replace("-", "");
            }
        }
        public static string Decrypt(string s)
        {
            return Decrypt(s, defaultKey);
        }
        /// <summary>
        /// DES解密;不是本类加密结果的文本原样返回
        /// </summary>
        public static string Decrypt(string s, string key)
        {
            try
            {
                // Hex pairs are read back into bytes and an odd trailing character is ignored; bad
                // hex, a wrong key or a null string end in the catch.
                byte[] input = new byte[s.Length / 2];
                for (int i = 0; i < input.Length; i++)
                    input[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
                using (DES des = create(key))
                    return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(input, 0, input.Length));
            }
            catch (Exception)
            {
                return s;
            }
        }
        /// <summary>
        /// 密钥和向量都取key的MD5前8位的DES
        /// </summary>
        private static DES create(string key)
        {
            DES des = DES.Create();
            // Eight hex characters are eight ASCII bytes, the 64-bit key length DES requires.
            des.Key = des.IV = Encoding.ASCII.GetBytes(Md5(key).Substring(0, 8));
            return des;
        }
        /// <summary>
        /// 32位小写MD5
        /// </summary>
        public static string Md5(string s)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(s ?? ""))).Replace("-", "").ToLower();
        }
        /// <summary>
        /// 16位MD5(32位的第9到24位)
        /// </summary>
        public static string Md5(string s, int length)
        {
            // Any length other than 16 gives the full 32 characters.
            return length == 16 ? Md5(s).Substring(8, 16) : Md5(s);
        }
    }
}
