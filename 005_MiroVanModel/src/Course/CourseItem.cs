using System;

namespace MiroVan.Model.Course
{
    /// <summary>
    /// 课程安排项
    /// </summary>
    public class CourseItem
    {
        /// <summary>
        /// 上课日期
        /// </summary>
        public DateTime ClassTime { get; set; }
        /// <summary>
        /// 课程安排明细
        /// </summary>
        public string CourseDetail { get; set; }
        /// <summary>
        /// 课程编号
        /// </summary>
        public string CourseId { get; set; }
        /// <summary>
        /// 第几节课
        /// </summary>
        public int CourseTimeIndex { get; set; }
        /// <summary>
        /// 课程创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 结课时间
        /// </summary>
        public DateTime EndTime { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime ModifyTime { get; set; }

    }
}
