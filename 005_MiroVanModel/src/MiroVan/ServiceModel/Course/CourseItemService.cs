/*
 * Server-side lesson record of a class; every timestamp field is read from Unix milliseconds into
 * local time by UnixTimeSpanToDateTimeConvert.
 */
using System;
using Newtonsoft.Json;

namespace MiroVan.ServiceModel.Course
{
    /// <summary>
    /// 班级的课节(上课记录, 服务端)
    /// </summary>
    public class CourseItemService
    {
        public string id { get; set; }

        public string courseId { get; set; }

        public string courseDetail { get; set; }

        /// <summary>
        /// Nullable, so a missing or null index stays null instead of becoming 0.
        /// </summary>
        public int? courseTimeIndex { get; set; }

        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime classTime { get; set; }

        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime createTime { get; set; }

        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime endTime { get; set; }

        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime modifyTime { get; set; }
    }
}
