/*
 * Looks up the location text for an IPv4 address in a binary IP database file. IPLocation reads
 * the whole file and binary-searches a 7-byte index of range start addresses. It then checks the
 * address against the range end and follows redirect records to read two zero-terminated GB2312
 * strings. DataPath and IP must be set before the call; a failure returns an empty string and puts
 * the reason in ErrMsg.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace welrevan.Common
{
    /// <summary>
    /// 按纯真IP库(QQWry)的文件格式查询IP所在地区
    /// </summary>
    public class ipscaner
    {
        private byte[] data;
        public string DataPath { get; set; }
        public string IP { get; set; }
        public string ErrMsg { get; private set; }
        /// <summary>
        /// 返回"地区 运营商"文本
        /// </summary>
        public string IPLocation()
        {
            try
            {
                data = File.ReadAllBytes(DataPath);
                byte[] b = IPAddress.Parse(IP).MapToIPv4().GetAddressBytes();
                uint ip = (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
                // The first two header words give the offsets of the first and last index entries;
                // at 7 bytes per entry, hi is the last entry's number.
                long first = u32(0), lo = 0, hi = (u32(4) - first) / 7;
                while (lo < hi)//二分查找起始IP不大于ip的索引
                {
                    // Rounding up keeps the loop moving when lo takes mid, e.g. lo 0 and hi 1 give
                    // mid 1.
                    long mid = (lo + hi + 1) / 2;
                    if (u32(first + mid * 7) <= ip) lo = mid; else hi = mid - 1;
                }
                // The 3 bytes after the start address point to the record, whose first 4 bytes
                // hold the range end.
                long offset = u24(first + lo * 7 + 4);
                if (ip < u32(first + lo * 7) || ip > u32(offset))
                {
                    ErrMsg = "IP库中没有此IP";
                    return "";
                }
                long pos = offset + 4;
                if (data[pos] == 1) pos = u24(pos + 1);//国家和地区都重定向
                string country;
                long areapos;
                if (data[pos] == 2)//只有国家重定向
                {
                    country = str(u24(pos + 1));
                    areapos = pos + 4;
                }
                else
                {
                    country = str(pos);
                    // The area follows the country's terminating zero byte: its GB2312 byte count
                    // plus one.
                    areapos = pos + gb.GetByteCount(country) + 1;
                }
                string area = (data[areapos] == 1 || data[areapos] == 2) ? str(u24(areapos + 1)) : str(areapos);
                return country + " " + area;
            }
            catch (Exception ex)
            {
                ErrMsg = ex.Message;
                return "";
            }
        }
        private static readonly Encoding gb = Encoding.GetEncoding("gb2312");
        private uint u32(long p)
        {
            return BitConverter.ToUInt32(data, (int)p);
        }
        private long u24(long p)
        {
            // A 3-byte offset, low byte first.
            return data[p] | data[p + 1] << 8 | data[p + 2] << 16;
        }
        private string str(long p)
        {
            // Strings end at a zero byte.
            long end = p;
            while (data[end] != 0) end++;
            return gb.GetString(data, (int)p, (int)(end - p));
        }
    }
}
