namespace MiroVan.Model.Course
{
    /// <summary>
    /// 课程详情
    /// </summary>
    public class CurriculumDetail
    {
        /// <summary>
        /// 课程时间
        /// </summary>
        public string CourseTimeSpan { get; set; }

        /// <summary>
        /// 年级
        /// </summary>
        public string Grade { get; set; }

        /// <summary>
        /// 学科
        /// </summary>
        public string Subject { get; set; }

        
        /// <summary>
        /// 课程标题
        /// </summary>
        public string CourseTitle { get; set; }

    }
}
