/*
 * Server-side courseware entry with a file url; createTime arrives as Unix milliseconds and is
 * converted to local time.
 */
using System;
using Newtonsoft.Json;

namespace MiroVan.ServiceModel.Course
{
    /// <summary>
    /// 课件条目(服务端)
    /// </summary>
    public class CouseWareItemService
    {
        public string id { get; set; }

        public string title { get; set; }

        public string url { get; set; }

        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime createTime { get; set; }
    }
}
