namespace MiroVan.Model.Course
{
    /// <summary>
    /// 课堂记录模型
    /// </summary>
    public class ClassRecordModel
    {

        /// <summary>
        /// 上课记录编号
        /// </summary>
        public string TakeClassLogId { get; set; }

        /// <summary>
        /// 课程编号
        /// </summary>
        public string CourseId { get; set; }

        /// <summary>
        /// 上课记录
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 上课记录日期
        /// </summary>
        public string RecordTime { get; set; }

        ///<summary>
        ///课程讲次
        ///</summary>
        public int CourseIndex { get; set; }
    }
}
