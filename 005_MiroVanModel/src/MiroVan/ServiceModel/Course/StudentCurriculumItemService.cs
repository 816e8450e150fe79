using Newtonsoft.Json;
using System;
using MiroVan.ServiceModel;
using MiroVan.CommonHelper;

namespace MiroVan.ServiceModel.Course
{
    /// <summary>
    /// 课程条目(学生端)
    /// </summary>
    public class StudentCurriculumItemService
    {
        /// <summary>
        /// 上课时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime classTime { get; set; }

        /// <summary>
        /// 课程描述
        /// </summary>
        public string courseDetail { get; set; }

        /// <summary>
        /// 课程到期时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime courseEndDate { get; set; }

        /// <summary>
        /// 课程编号
        /// </summary>
        public string courseId { get; set; }

        /// <summary>
        /// 课程课时
        /// </summary>
        public string courseTimeIndex { get; set; }

        /// <summary>
        /// 课程创建时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime createTime { get; set; }

        /// <summary>
        /// 课程删除标志
        /// </summary>
        public string deleteFlag { get; set; }

        /// <summary>
        /// 课程结束时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime endTime { get; set; }

        /// <summary>
        /// 课程年级ID
        /// </summary>
        public string gradeId { get; set; }

        /// <summary>
        /// 课程ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime modifyTime { get; set; }

        /// <summary>
        /// 开课原因
        /// </summary>
        public string reason { get; set; }

        /// <summary>
        /// 课程报酬
        /// </summary>
        public string remuneration { get; set; }

        /// <summary>
        /// 课程状态
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// 课程科目ID
        /// </summary>
        public string subjectId { get; set; }

        /// <summary>
        /// 授课老师ID
        /// </summary>
        public string teacherId { get; set; }

        /// <summary>
        /// 课程标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 课程年级类别名称
        /// </summary>
        public string gradeName { get; set; }

        /// <summary>
        /// 课程科目类型名称
        /// </summary>
        public string subjectName { get; set; }

        /// <summary>
        /// 课程类型：俱乐部课程，老师课程  ==客户端需要字段
        /// </summary>
        public TakeClassType type { get; set; }
    }
}
