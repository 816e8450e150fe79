/*
 * Turns hyphen-joined hex code points into one string.
 */
using System;
using System.Linq;

namespace MiroVan.Teacher.Hepler
{
    /// <summary>
    /// 表情字符助手类
    /// </summary>
    public static class EmojiCharacterUtil
    {
        /// <summary>
        /// 表情编码（十六进制码点，多个以'-'连接，如 "1f601"）转为UTF16字符串
        /// </summary>
        /// <param name="emojiCode"></param>
        /// <returns></returns>
        public static string EmojiCodeToUTF16String(string emojiCode)
        {
            // E.g. "1f601" parses to 0x1F601, above 0xFFFF, so it yields two UTF-16 chars; non-hex
            // or out-of-range parts throw.
            return string.Concat(emojiCode.Split('-').Select(code => char.ConvertFromUtf32(Convert.ToInt32(code, 16))));
        }
    }
}
