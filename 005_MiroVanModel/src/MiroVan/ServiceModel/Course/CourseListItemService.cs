/*
 * Server-side class entry in a teacher's list; dates come in as Unix milliseconds and are
 * converted to local DateTime, while status and studentCount stay strings as received.
 */
using System;
using Newtonsoft.Json;

namespace MiroVan.ServiceModel.Course
{
    /// <summary>
    /// 老师的班级条目(服务端)
    /// </summary>
    public class CourseListItemService
    {
        public string id { get; set; }

        public string backgroundImage { get; set; }

        public string gradeName { get; set; }

        public string subjectName { get; set; }

        public string title { get; set; }

        /// <summary>
        /// 状态: 1未开始 2进行中 3已结束
        /// </summary>
        public string status { get; set; }

        public string detail { get; set; }

        /// <summary>
        /// A string, so comparing it with allowJoinCount needs parsing first.
        /// </summary>
        public string studentCount { get; set; }

        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime startDate { get; set; }

        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime endDate { get; set; }

        /// <summary>
        /// Nullable, so an absent price or discount stays null and can be told apart from zero.
        /// </summary>
        public decimal? price { get; set; }

        public decimal? discount { get; set; }

        /// <summary>
        /// 总课时
        /// </summary>
        public int totalNum { get; set; }

        /// <summary>
        /// 班级人数上限
        /// </summary>
        public int allowJoinCount { get; set; }
    }
}
