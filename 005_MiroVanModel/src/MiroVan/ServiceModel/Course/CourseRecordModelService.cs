/*
 * Server-side record of one held lesson of a class, with its index and an end time converted from
 * Unix milliseconds to local time.
 */
using System;
using Newtonsoft.Json;

namespace MiroVan.ServiceModel.Course
{
    /// <summary>
    /// 班级上课记录(服务端)
    /// </summary>
    public class CourseRecordModelService
    {
        public string id { get; set; }

        public string courseId { get; set; }

        public int courseTimeIndex { get; set; }

        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime endTime { get; set; }
    }
}
