/*
 * Base type for whiteboard records, holding the tool and operation that both record kinds share.
 * CreatePaintObject reads the text header of a record and passes the full string to the
 * file-record or shape-record parser.
 */
using System;
using Newtonsoft.Json;
using MiroVan.CommonHelper;

namespace MiroVan.Teacher.Views.NimLiveRoom.Whiteborard
{
    /// <summary>
    /// 绘制对象
    /// </summary>
    public class PaintObject
    {
        /// <summary>
        /// 绘制对象类型
        /// </summary>
        [JsonProperty("toolType")]
        public ScreenBurshType ToolType { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        [JsonProperty("operatorType")]
        public OperatorType OperatorType { get; set; }

        public virtual string GetGenerateString(bool isAsyncData=false)
        {
            return string.Empty;
        }

        public static PaintObject CreatePaintObject(string str)
        {
            try
            {
                // The header is the text before the first ':', split on commas. An AsyncData
                // marker moves the real tool code to the second field, so image records are found
                // in both plain and async form.
                var firstArray = str.Split(new[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries)[0].Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                ScreenBurshType burshType = (ScreenBurshType)Convert.ToInt32(firstArray[0]);
                if (burshType == ScreenBurshType.AsyncData)
                {
                    burshType = (ScreenBurshType)Convert.ToInt32(firstArray[1]);
                }
                if (burshType == ScreenBurshType.Image)
                {
                    return FilePaintObject.CreatePaintObject(str);
                }
                return SharpPaintObject.CreatePaintObject(str);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }
    }

    
}
