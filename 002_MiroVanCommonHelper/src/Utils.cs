/*
 * Provides independent static helpers: random digit codes, MD5 hex digests, DES encryption to and
 * from Base64, and time-based text such as greetings, relative dates and expiry times. It also has
 * number and byte-size abbreviations, string cutting, encoding conversion, file-name trimming and
 * bounded random integers. The only shared state is the _random instance, used under a lock, and
 * the _sizeSuffixes table read by SizeSuffix.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace MiroVan.CommonHelper
{
    public static class Utils
    {
        #region 随机验证码

        /// <summary>
        /// 产生验证码
        /// </summary>
        /// <param name="length">长度</param>
        /// <returns></returns>
        public static string GetRandom(int length)
        {
            // Each digit comes from 4 fresh random bytes read as a uint and reduced mod 10. For
            // example, a value of 1234567 picks index 7, which is the digit 7. A length of zero or
            // less returns an empty string.
            var sbRandomNums = new StringBuilder();
            const string numbers = "0123456789";
            using (var rng = new RNGCryptoServiceProvider())
            {
                var buffer = new byte[4];
                for (var i = 0; i < length; i++)
                {
                    rng.GetBytes(buffer);
                    var index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)numbers.Length);
                    sbRandomNums.Append(numbers.Substring(index, 1));
                }
            }
            return sbRandomNums.ToString();
        }

        #endregion 随机验证码

        #region MD5加密

        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="str">加密字符</param>
        /// <returns></returns>
        public static string MD5Encrypt(string str)
        {
            // Encoding.Default is the platform's default encoding, so the digest of non-ASCII text
            // depends on that encoding.
            var bytes = Encoding.Default.GetBytes(str);
            try
            {
                var md5 = new MD5CryptoServiceProvider();
                var md5Bytes = md5.ComputeHash(bytes);
                var ret = "";
                foreach (var t in md5Bytes)
                {
                    // A byte below 16 gets a leading zero so that every byte yields exactly two
                    // hex characters, giving 32 characters in total. For example, 0x0A becomes
                    // "0a".
                    if (t < 16)
                    {
                        ret = ret + "0" + t.ToString("x");
                    }
                    else
                    {
                        ret += t.ToString("x");
                    }
                }
                return ret.ToLower();
            }
            catch
            {
                throw;
            }
        }

        #endregion MD5加密

        #region DES加密算法 DES解密算法

        /// <summary>
        /// DES加密算法
        /// </summary>
        /// <param name="pToEncrypt">字符串</param>
        /// <param name="sKey">密钥，且必须为8位</param>
        /// <returns>以Base64格式返回的加密字符串</returns>
        public static string DesEncrypt(string pToEncrypt, string sKey)
        {
            using (var des = new DESCryptoServiceProvider())
            {
                var inputByteArray = Encoding.UTF8.GetBytes(pToEncrypt);
                // Key and IV both come from the ASCII bytes of sKey. DES needs 8 bytes, so a key
                // of any other length makes these setters throw.
                des.Key = Encoding.ASCII.GetBytes(sKey);
                des.IV = Encoding.ASCII.GetBytes(sKey);
                var ms = new MemoryStream();
                using (var cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    // FlushFinalBlock writes the last padded block into ms before its bytes are
                    // read for the Base64 result.
                    cs.FlushFinalBlock();
                    cs.Close();
                }
                var str = Convert.ToBase64String(ms.ToArray());
                ms.Close();
                return str;
            }
        }

        /// <summary>
        /// DES解密算法
        /// </summary>
        /// <param name="pToDecrypt">字符串</param>
        /// <param name="sKey">密钥，且必须为8位</param>
        /// <returns>以UTF8格式返回的解密字符串</returns>
        public static string DesDecrypt(string pToDecrypt, string sKey)
        {
            // The input must be Base64 text produced by DesEncrypt with the same 8-character key.
            // A wrong key usually shows up as a CryptographicException when the padding is
            // removed.
            var inputByteArray = Convert.FromBase64String(pToDecrypt);
            using (var des = new DESCryptoServiceProvider())
            {
                des.Key = Encoding.ASCII.GetBytes(sKey);
                des.IV = Encoding.ASCII.GetBytes(sKey);
                var ms = new MemoryStream();
                using (var cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(inputByteArray, 0, inputByteArray.Length);
                    cs.FlushFinalBlock();
                    cs.Close();
                }
                var str = Encoding.UTF8.GetString(ms.ToArray());
                ms.Close();
                return str;
            }
        }

        #endregion DES加密算法 DES解密算法

        public static DateTime GetExprieTime(int exprieIn)
        {
            // The expiry is set 5 seconds before the stated lifetime runs out. Example: exprieIn
            // 7200 gives now plus 7195 seconds.
            return DateTime.Now.AddSeconds(exprieIn - 5);
        }

        /// <summary>
        /// 获取当前时间问候语
        /// </summary>
        /// <returns></returns>
        public static string GetGreetings()
        {
            // The buckets are checked in order, so hour 14 is caught by the 13–14 branch and the
            // following branch only handles hours 15–17.
            var hour = DateTime.Now.Hour;
            if (hour > 5 && hour <= 8)
                return "早上好~ ";
            else if (hour > 8 && hour <= 12)
                return "上午好~ ";
            else if (hour > 12 && hour <= 14)
                return "中午好~ ";
            else if (hour >= 14 && hour < 18)
                return "下午好~ ";
            else if (hour >= 18 && hour < 23)
                return "晚上好~ ";
            else if ((hour >= 0 && hour <= 5) || hour >= 23)
                return "深夜好~ ";
            return "您好~ ";
        }

        public static string NumToSimple(string num)
        {
            // Non-numeric text throws FormatException, and null converts to 0, which returns "0".
            // Examples: 1500 gives "1.5K", 2000 gives "2K", 23456 gives "2.3W", 456789 gives
            // "46W", and 990000 gives "99W+".
            var numInt = Convert.ToInt32(num);
            if (numInt <= 0) return "0";

            if (numInt < 1000) return numInt.ToString();
            if (numInt < 10000) return (numInt / 1000D).ToString("#.#") + "K";
            else if (numInt >= 10000 && numInt < 100000) return (numInt / 10000D).ToString("#.#") + "W";
            else if (numInt >= 100000 && numInt < 990000) return (numInt / 10000D).ToString("#") + "W";
            else if (numInt >= 990000) return "99W+";
            return "0";
        }

        /// <summary>
        /// 距现在接近的日期指示
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static string GetCloseTodayDate(DateTime date)
        {
            // For a past date the span is positive. A date in the future gives negative parts, so
            // it passes the first check and returns the first string.
            TimeSpan span = DateTime.Now - date;
            //1小时内
            if (span.Days < 1 && span.Hours < 1)
            {
                var min = (DateTime.Now - date).Minutes;
                if (span.Minutes <= 5)
                    return "刚刚";
                return String.Format("{0}分之前", min);
            }

            //当天：10：40
            if (date >= Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd")) && date < Convert.ToDateTime(DateTime.Now.AddDays(1).ToString("yyyy-MM-dd")))
            {
                return date.ToString("HH:mm");
            }

            //当年显示 月-日
            if (date.Year == DateTime.Now.Year)
            {
                // Dates in the current year that are not today show MM-dd, and dates in any other
                // year show yyyy-MM-dd.
                return date.ToString("MM-dd");
            }

            //往年显示 年-月-日
            else
            {
                return date.ToString("yyyy-MM-dd");
            }
        }

        public static string GetDateString(this DateTime date, string formater)
        {
            // DateTime.MinValue is treated as an unset date and produces an empty string.
            if (date == DateTime.MinValue)
                return string.Empty;

            return date.ToString(formater);
        }

        public static string GetDateString(this DateTime? date, string formater)
        {
            if (date == null || date.Value == DateTime.MinValue)
                return string.Empty;

            return date.Value.ToString(formater);
        }

        /// <summary>
        /// 字符串截取
        /// </summary>
        /// <param name="source">字符串</param>
        /// <param name="maxLength">当字符串长度大于等于该值时做截取</param>
        /// <param name="keepLength">截取后保留字符长度</param>
        /// <param name="suffix">保留连接符（若有，默认为...）</param>
        /// <returns></returns>
        public static string StringCutting(this string source, int maxLength, int keepLength, string suffix = "...")
        {
            // Null or empty input, or a non-positive length, returns an empty string.
            if (string.IsNullOrEmpty(source) || keepLength <= 0 || maxLength <= 0)
                return string.Empty;

            // The text is cut only when it is strictly longer than maxLength. Example: "abcdefgh"
            // with maxLength 5 and keepLength 3 gives "abc...". A keepLength greater than the
            // length makes Substring throw.
            if (source.Length > maxLength)
                return source.Substring(0, keepLength) + suffix;
            return source;
        }

        #region 字符编码转换

        public static string Utf8ToUnicode(string str)
        {
            var utf8 = Encoding.UTF8;
            var unicode = Encoding.Default;
            var bytes = unicode.GetBytes(str);
            var converts = Encoding.Convert(utf8, unicode, bytes);
            return Encoding.Default.GetString(converts);
        }

        /// <summary>
        /// The text is converted from UTF-16 to UTF-8 bytes and returned as two lowercase hex
        /// characters per byte. Example: "A" gives "41", and a CJK character gives 6 hex characters
        /// from 3 bytes.
        /// </summary>
        public static string StringToUtf8(string str)
        {
            var utf8 = Encoding.UTF8;
            var unicode = Encoding.Unicode;
            var bytes = unicode.GetBytes(str);
            var converts = Encoding.Convert(unicode, utf8, bytes);
            var result = new StringBuilder();

            foreach (var chr in converts)
            {
                result.Append(((int)chr).ToString("x2"));
            }
            return result.ToString();
        }

        #endregion 字符编码转换

        public static Tuple<decimal, string> SizeSuffix(long value)
        {
            // Negative values throw, while zero returns (0, "bytes").
            if (value < 0)
            {
                throw new ArgumentException("byte必须大于0");
            }

            var mag = 0;
            var adjustedSize = (decimal)value;

            // The loop divides by 1024 while the value rounded to one decimal place is 1000 or
            // more. Example: 1048576 becomes 1024 KB, which is still at least 1000, and then 1 MB.
            // An input of 1000 becomes about 0.977 KB.
            while (Math.Round(adjustedSize, 1) >= 1000)
            {
                adjustedSize /= 1024;
                mag++;
            }

            // mag indexes _sizeSuffixes. The largest long reaches the EB entry at index 6, which
            // is within the table.
            return new Tuple<decimal, string>(adjustedSize, _sizeSuffixes[mag]);
        }

        public static long TickSubstract(DateTime serviceTime, DateTime loacalTime)
        {
            // The result is the difference in whole seconds, rounded by Convert.ToInt64, and it is
            // positive when serviceTime is later than loacalTime.
            return Convert.ToInt64((serviceTime - loacalTime).TotalSeconds);
        }

        /// <summary>
        /// 从原始文件名中获取文件名（不包含后缀名）
        /// </summary>
        /// <param name="orginalFileName"></param>
        /// <param name="separator"></param>
        /// <returns></returns>
        public static string GetFileName(string orginalFileName, string separator = "_")
        {
            if (string.IsNullOrEmpty(orginalFileName))
                return orginalFileName;

            // Path.GetFileName drops any directory part before the separator search.
            orginalFileName = System.IO.Path.GetFileName(orginalFileName);

            if (orginalFileName.StartsWith("/") || orginalFileName.StartsWith("\\"))
                orginalFileName = orginalFileName.Substring(1);

            // Without the separator, the name is returned without its extension.
            if (!orginalFileName.Contains(separator)) return System.IO.Path.GetFileNameWithoutExtension(orginalFileName);

            var index = orginalFileName.LastIndexOf(separator, StringComparison.Ordinal);
            // Everything from the last separator onward, extension included, is dropped. Example:
            // "dir/report_v2_123.pdf" gives "report_v2".
            return orginalFileName.Substring(0, index);
        }

        /// <summary>
        /// 获取指定范围内的随机数
        /// </summary>
        public static int GetRandom(int minValue, int maxValue)
        {
            // Next excludes maxValue, so equal bounds return minValue, and a negative minimum or
            // reversed bounds throw.
            if (minValue < 0 || minValue > maxValue)
            {
                throw new ArgumentException();
            }

            // The shared Random is not thread-safe, so each call takes the lock on it before
            // drawing.
            lock (_random)
            {
                return _random.Next(minValue, maxValue);
            }
        }

        private static readonly Random _random = new Random();

        private static readonly string[] _sizeSuffixes = { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
    }
}
