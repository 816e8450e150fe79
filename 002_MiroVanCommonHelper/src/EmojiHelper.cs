/*
 * Fills the shared EmojiDic from Config\emojis.json under the application base directory. Each
 * JSON element is an array whose item 1 becomes the key and item 2 the value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace MiroVan.CommonHelper
{
    /// <summary>
    /// 表情助手类
    /// </summary>
    public class EmojiHelper
    {
        /// <summary>
        /// 表情字典项
        /// </summary>
        public static Dictionary<string, string> EmojiDic = new Dictionary<string, string>(110);

        public static int EmojiWidth = 20;

        public static int EmojiHeight = 20;

        /// <summary>
        /// 获取Json表情资源文件, 加入到字典中.
        /// </summary>
        public static void InitEmojiDic()
        {
            //获取配置文件
            var path = $@"{AppDomain.CurrentDomain.BaseDirectory}Config\emojis.json";
            var content = "";
            using (var fileStream = File.OpenRead(path))
            {
                using (var fileReader = new StreamReader(fileStream))
                {
                    content = fileReader.ReadToEnd();
                }
            }
            if (!string.IsNullOrEmpty(content))
            {
                content = content.Replace("\r\n", "");
                try
                {
                    var jArray = JArray.Parse(content);
                    foreach (var jToken in jArray)
                    {
                        // Add throws on a repeated key, and the empty catch then ends the loop, so
                        // earlier entries stay and later ones are skipped. For the same reason, a
                        // second InitEmojiDic call adds nothing.
                        EmojiDic.Add(jToken[1].ToString(), jToken[2].ToString());
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
