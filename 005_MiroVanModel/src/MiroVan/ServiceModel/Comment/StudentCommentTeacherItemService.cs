/*
 * Server-side comment entry, deserialized by Newtonsoft.Json; the two time fields arrive as Unix
 * millisecond timestamps and UnixTimeSpanToDateTimeConvert turns them into local DateTime values.
 */
using System;
using Newtonsoft.Json;

namespace MiroVan.ServiceModel.Comment
{
    /// <summary>
    /// 评论条目(服务端)
    /// </summary>
    public class StudentCommentTeacherItemService
    {
        public string id { get; set; }

        public string fromAvatar { get; set; }

        public string fromName { get; set; }

        public string toAvatar { get; set; }

        public string toName { get; set; }

        /// <summary>
        /// 评论对象(课程)名称
        /// </summary>
        public string targetName { get; set; }

        public string content { get; set; }

        public string replyContent { get; set; }

        /// <summary>
        /// 满意度(星级)
        /// </summary>
        public int satisfyDegree { get; set; }

        /// <summary>
        /// A null or empty-string timestamp becomes DateTime.MinValue here, because the property is
        /// not nullable.
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime createTime { get; set; }

        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime modifyTime { get; set; }
    }
}
