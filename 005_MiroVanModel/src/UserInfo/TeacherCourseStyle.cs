using System;
using Newtonsoft.Json;
using MiroVan.ServiceModel;

namespace MiroVan.Model.UserInfo
{
    /// <summary>
    /// 老师教学风格
    /// </summary>
    public class TeacherCourseStyle
    {
        public string id { get; set; }
        /// <summary>
        /// 自定义风格
        /// </summary>
        public string selfDefineStyle { get; set; }
        /// <summary>
        /// 老师ID
        /// </summary>
        public string teacherId { get; set; }
        /// <summary>
        /// 风格ID
        /// </summary>
        public string styleId { get; set; }
        /// <summary>
        /// 风格值
        /// </summary>
        public string styleValue { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime createTime { get; set; }
    }
}
