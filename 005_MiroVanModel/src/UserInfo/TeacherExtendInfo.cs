using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using MiroVan.ServiceModel;

namespace MiroVan.Model.UserInfo
{
    /// <summary>
    /// 老师的扩展属性
    /// </summary>
    public class TeacherExtendInfo
    {
        /// <summary>
        /// 老师教学经历
        /// </summary>
        public List<TeacherExprience> experiences { get; set; }

        /// <summary>
        /// 老师教学风格
        /// </summary>
        public List<TeacherCourseStyle> courseStyles { get; set; }
    }

    /// <summary>
    /// 老师教学经历
    /// </summary>
    public class TeacherExprience
    {
        public string id { get; set; }
        /// <summary>
        /// 老师ID
        /// </summary>
        public string teacherId { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime createtime { get; set; }
        
        /// <summary>
        /// 本段经历描述
        /// </summary>
        public string experienceDescription { get; set; }

        /// <summary>
        /// 经历开始时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime experienceStart { get; set; }

        /// <summary>
        /// 经历结束时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime experienceEnd { get; set; }
    }
}
