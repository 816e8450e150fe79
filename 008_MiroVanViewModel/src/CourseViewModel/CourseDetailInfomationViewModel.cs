/*
 * Shows the details of the course whose id is stored in the application-wide properties, looking
 * it up in the shared course detail cache by id. If the id is empty or no cached entry matches,
 * CourseDetail stays null.
 */
using System.Linq;
using GalaSoft.MvvmLight;
using MiroVan.Model.Course;
using CourseDetailCache = MiroVan.IServices.CourseDetailCache;

namespace MiroVan.ViewModel.CourseViewModel
{
    using CommonHelper;
    using System.Windows;

    /// <summary>
    /// 课程详情
    /// </summary>
    public class CourseDetailInfomationViewModel : ViewModelBase
    {
        /// <summary>
        /// 课程详情
        /// </summary>
        public CourseDetail CourseDetail { get; set; }

        public CourseDetailInfomationViewModel()
        {
            var courseDetailId = Application.Current.Properties[ConfigurationHelper.CourseDetailId].ToString();
            if (!string.IsNullOrEmpty(courseDetailId))
            {
                var courseDetail = CourseDetailCache.CourseDetails.FirstOrDefault(s => s.Id.Equals(courseDetailId));
                this.CourseDetail = courseDetail;
            }
        }
    }
}
