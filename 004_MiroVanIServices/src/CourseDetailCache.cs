/*
 * Holds one static, process-wide list of course details that any code may read or replace.
 */
using System.Collections.Generic;
using MiroVan.Model.Course;

namespace MiroVan.IServices
{
    public class CourseDetailCache
    {
        /// <summary>
        /// 当前课表所有的显示的课程明细数据
        /// </summary>
        public static List<CourseDetail> CourseDetails { get; set; }
    }
}
