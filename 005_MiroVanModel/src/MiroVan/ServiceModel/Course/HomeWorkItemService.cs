/*
 * Server-side homework entry of a class, carrying the teacher's assignment and, nested, the
 * students' uploads for it; modifyTime is converted from Unix milliseconds.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MiroVan.ServiceModel.Course
{
    /// <summary>
    /// 班级作业条目(服务端)
    /// </summary>
    public class HomeWorkItemService
    {
        public string id { get; set; }

        public string title { get; set; }

        public string teacherName { get; set; }

        /// <summary>
        /// A single url, unlike the per-student fileUrl entries in studentUpload.
        /// </summary>
        public string uploadFileUrl { get; set; }

        public string detail { get; set; }

        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime modifyTime { get; set; }

        /// <summary>
        /// 学生上传的作业
        /// </summary>
        public List<StudentUploadHomeWorkItemService> studentUpload { get; set; }
    }
}
