/*
 * Converts Chinese text to pinyin, as full syllables or first letters, by looking up each
 * character's two-byte GB2312 code in a sorted table of syllable start codes. The static
 * constructor splits the table string once into parallel codes and names arrays. charPinYin
 * binary-searches codes and takes the entry at or just below the character's code, so each
 * syllable covers every code from its own start up to the next entry. Characters outside the
 * table's range, or not encoded as two GB2312 bytes, pass through both public methods unchanged.
 */
using System;
using System.Text;

namespace welrevan.Common
{
    /// <summary>
    /// 汉字转拼音:按GB2312一级汉字的拼音顺序,每个拼音记下它的第一个汉字编码
    /// </summary>
    public static class pinyin
    {
        /// <summary>
        /// Entries are comma-separated, each four hex digits, a colon and a syllable, in ascending
        /// code order; Array.BinarySearch in charPinYin relies on that order, so an entry out of
        /// place breaks lookups.
        /// </summary>
        private const string table = "b0a1:a,b0a3:ai,b0b0:an,b0b9:ang,b0bc:ao,b0c5:ba,b0d7:bai,b0df:ban,b0ee:bang,b0fa:bao,b1ad:bei,b1bc:ben,b1c0:beng,b1c6:bi,b1de:bian,b1ea:biao,b1ee:bie,b1f2:bin,b1f8:bing,b2a3:bo,b2b6:bu,b2c1:ca,b2c2:cai,b2cd:can,b2d4:cang,b2d9:cao,b2de:ce,b2e3:ceng,b2e5:cha,b2f0:chai,b2f3:chan,b2fd:chang,b3ac:chao,b3b5:che,b3bb:chen,b3c5:cheng,b3d4:chi,b3e4:chong,b3e9:chou,b3f5:chu,b4a7:chuai,b4a8:chuan,b4af:chuang,b4b5:chui,b4ba:chun,b4c1:chuo,b4c3:ci,b4cf:cong,b4d5:cou,b4d6:cu,b4da:cuan,b4dd:cui,b4e5:cun,b4e8:cuo,b4ee:da,b4f4:dai,b5a2:dan,b5b1:dang,b5b6:dao,b5c2:de,b5c5:deng,b5cc:di,b5df:dian,b5ef:diao,b5f8:die,b6a1:ding,b6aa:diu,b6ab:dong,b6b5:dou,b6bd:du,b6cb:duan,b6d1:dui,b6d5:dun,b6de:duo,b6ea:e,b6f7:en,b6f8:er,b7a2:fa,b7aa:fan,b7bb:fang,b7c6:fei,b7d2:fen,b7e1:feng,b7f0:fo,b7f1:fou,b7f2:fu,b8c1:ga,b8c3:gai,b8c9:gan,b8d4:gang,b8dd:gao,b8e7:ge,b8f8:gei,b8f9:gen,b8fb:geng,b9a4:gong,b9b3:gou,b9bc:gu,b9ce:gua,b9d4:guai,b9d7:guan,b9e2:guang,b9e5:gui,b9f5:gun,b9f8:guo,b9fe:ha,baa1:hai,baa8:han,babb:hang,babe:hao,bac7:he,bad9:hei,badb:hen,badf:heng,bae4:hong,baed:hou,baf4:hu,bba8:hua,bbb1:huai,bbb6:huan,bbc4:huang,bbd2:hui,bbe7:hun,bbed:huo,bbf7:ji,bcce:jia,bcdf:jian,bda9:jiang,bdb6:jiao,bdd2:jie,bded:jin,bea3:jing,bebc:jiong,bebe:jiu,becf:ju,bee8:juan,beef:jue,bef9:jun,bfa6:ka,bfaa:kai,bfaf:kan,bfb5:kang,bfbc:kao,bfc0:ke,bfcf:ken,bfd3:keng,bfd5:kong,bfd9:kou,bfdd:ku,bfe4:kua,bfe9:kuai,bfed:kuan,bfef:kuang,bff7:kui,c0a4:kun,c0a8:kuo,c0ac:la,c0b3:lai,c0b6:lan,c0c5:lang,c0cc:lao,c0d5:le,c0d7:lei,c0e2:leng,c0e5:li,c1a9:lia,c1aa:lian,c1b8:liang,c1c3:liao,c1d0:lie,c1d5:lin,c1e1:ling,c1ef:liu,c1fa:long,c2a5:lou,c2ab:lu,c2bf:lv,c2d3:lve,c2e8:ma,c2f1:mai,c2f7:man,c3a2:mang,c3a8:mao,c3b4:me,c3b5:mei,c3c5:men,c3c8:meng,c3d0:mi,c3de:mian,c3e7:miao,c3ef:mie,c3f1:min,c3f7:ming,c3fd:miu,c3fe:mo,c4b1:mou,c4b4:mu,c4c3:na,c4ca:nai,c4cf:nan,c4d2:nang,c4d3:nao,c4d8:ne,c4d9:nei,c4db:nen,c4dc:neng,c4dd:ni,c4e8:nian,c4ef:niang,c4f1:niao,c4f3:nie,c4fa:nin,c4fb:ning,c5a3:niu,c5a7:nong,c5ab:nu,c5ae:nv,c5b0:nve,c5b6:o,c5b7:ou,c5be:pa,c5c4:pai,c5ca:pan,c5d2:pang,c5d7:pao,c5de:pei,c5e7:pen,c5e9:peng,c5f7:pi,c6aa:pian,c6ae:piao,c6b2:pie,c6b4:pin,c6b9:ping,c6c2:po,c6ca:pou,c6cb:pu,c6da:qi,c6fe:qia,c7a3:qian,c7b9:qiang,c7c1:qiao,c7d0:qie,c7d5:qin,c7e0:qing,c7ed:qiong,c7ef:qiu,c7f7:qu,c8a6:quan,c8b1:que,c8b9:qun,c8bb:ran,c8bf:rang,c8c4:rao,c8c7:re,c8c9:ren,c8d3:reng,c8d5:ri,c8d6:rong,c8e0:rou,c8e3:ru,c8ed:ruan,c8ef:rui,c8f2:run,c8f4:ruo,c8f6:sa,c8f9:sai,c8fd:san,c9a3:sang,c9a6:sao,c9aa:se,c9ad:sen,c9ae:seng,c9af:sha,c9b8:shai,c9ba:shan,c9ca:shang,c9d2:shao,c9dd:she,c9e9:shen,c9f9:sheng,caa6:shi,cad5:shou,cadf:shu,cba2:shua,cba4:shuai,cba8:shuan,cbaa:shuang,cbad:shui,cbb1:shun,cbb5:shuo,cbb9:si,cbc9:song,cbd1:sou,cbd5:su,cbe1:suan,cbe4:sui,cbef:sun,cbf2:suo,cbfa:ta,cca5:tai,ccae:tan,ccc0:tang,cccd:tao,ccd8:te,ccd9:teng,ccdd:ti,ccec:tian,ccf4:tiao,ccf9:tie,ccfc:ting,cda8:tong,cdb5:tou,cdb9:tu,cdc4:tuan,cdc6:tui,cdcc:tun,cdcf:tuo,cdda:wa,cde1:wai,cde3:wan,cdf4:wang,cdfe:wei,cec1:wen,cecb:weng,cece:wo,ced7:wu,cef4:xi,cfb9:xia,cfc6:xian,cfe0:xiang,cff4:xiao,d0a8:xie,d0bd:xin,d0c7:xing,d0d6:xiong,d0dd:xiu,d0e6:xu,d0f9:xuan,d1a5:xue,d1ab:xun,d1b9:ya,d1c9:yan,d1ea:yang,d1fb:yao,d2ac:ye,d2bb:yi,d2f0:yin,d3a2:ying,d3b4:yo,d3b5:yong,d3c4:you,d3d8:yu,d4a7:yuan,d4bb:yue,d4c5:yun,d4d1:za,d4d4:zai,d4db:zan,d4df:zang,d4e2:zao,d4f0:ze,d4f4:zei,d4f5:zen,d4f6:zeng,d4fa:zha,d5aa:zhai,d5b0:zhan,d5c1:zhang,d5d0:zhao,d5da:zhe,d5e4:zhen,d5f4:zheng,d6a5:zhi,d6d0:zhong,d6db:zhou,d6e9:zhu,d7a5:zhua,d7a7:zhuai,d7a8:zhuan,d7ae:zhuang,d7b5:zhui,d7bb:zhun,d7bd:zhuo,d7c8:zi,d7d7:zong,d7de:zou,d7e2:zu,d7ea:zuan,d7ec:zui,d7f0:zun,d7f2:zuo";
        /// <summary>
        /// codes[i] and names[i] always describe the same table entry.
        /// </summary>
        private static readonly int[] codes;
        private static readonly string[] names;
        private static readonly Encoding gb = Encoding.GetEncoding("gb2312");
        static pinyin()
        {
            string[] items = table.Split(',');
            codes = new int[items.Length];
            names = new string[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                // Characters 0 to 3 are the hex code and the syllable starts after the colon at
                // index 4, e.g. b0a3:ai gives 0xB0A3 and ai.
                codes[i] = Convert.ToInt32(items[i].Substring(0, 4), 16);
                names[i] = items[i].Substring(5);
            }
        }
        /// <summary>
        /// 单个字的拼音,非一级汉字返回null
        /// </summary>
        private static string charPinYin(char c)
        {
            // Characters that GB2312 encodes as one byte, including those it cannot encode and
            // replaces, give a single byte and return null.
            byte[] b = gb.GetBytes(c.ToString());
            if (b.Length != 2) return null;
            // High byte first, e.g. bytes B0 A3 give 0xB0A3.
            int code = b[0] * 256 + b[1];
            // This range check also makes the index step below never fall before the first entry.
            if (code < codes[0] || code > 0xD7F9) return null;
            // An exact match returns the entry index; otherwise BinarySearch returns the
            // complement of the next larger entry's index, and ~i - 1 steps back to the entry
            // below, e.g. 0xB0A2 gives ~1 and picks index 0.
            int i = Array.BinarySearch(codes, code);
            return names[i >= 0 ? i : ~i - 1];
        }
        /// <summary>
        /// 全拼,其他字符原样保留
        /// </summary>
        public static string cnToPinYin(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
                sb.Append(charPinYin(c) ?? c.ToString());
            return sb.ToString();
        }
        /// <summary>
        /// 拼音首字母,其他字符原样保留
        /// </summary>
        public static string cnToShortPinYin(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                string py = charPinYin(c);
                // Only the syllable's first letter is kept, e.g. zhang gives z.
                sb.Append(py != null ? py.Substring(0, 1) : c.ToString());
            }
            return sb.ToString();
        }
    }
}
