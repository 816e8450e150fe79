/*
 * Server-side record of one student's homework upload with the student's identity, the file url
 * and related ids as received; both timestamps are read from Unix milliseconds into local time.
 */
using System;
using Newtonsoft.Json;

namespace MiroVan.ServiceModel.Course
{
    /// <summary>
    /// 学生上传的作业(服务端)
    /// </summary>
    public class StudentUploadHomeWorkItemService
    {
        public string id { get; set; }

        public string avatar { get; set; }

        public string fileUrl { get; set; }

        public string parentId { get; set; }

        public string studentId { get; set; }

        public string studentName { get; set; }

        public string workInfoId { get; set; }

        /// <summary>
        /// A null timestamp becomes DateTime.MinValue, since the property is not nullable.
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime createTime { get; set; }

        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime modifyTime { get; set; }
    }
}
