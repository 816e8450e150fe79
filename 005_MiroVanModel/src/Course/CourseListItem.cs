/*
 * Represents one entry of a course list bound to a view. Setters store their value and raise a
 * change notification so the entry refreshes, and ClickCommand carries the action for clicking the
 * entry. The cover image is the one field whose getter does not return what was stored: it passes
 * the raw value through CustomeIamgeUrl.GetImage on every read. Dates are kept as display strings,
 * except the next class time, which is a DateTime.
 */
using GalaSoft.MvvmLight;
using System;
using System.Windows.Input;
using MiroVan.CommonHelper;

namespace MiroVan.Model.Course
{
    /// <summary>
    /// 课程列表每项数据
    /// </summary>
    public class CourseListItem : ObservableObject
    {

        private string _courseTitle;
        /// <summary>
        /// 课程标题
        /// </summary>
        public string CourseTitle
        {
            get { return this._courseTitle; }
            set
            {
                this._courseTitle = value;
                this.RaisePropertyChanged(() => CourseTitle);
            }
        }

        private string _courseCoverImage;
        /// <summary>
        /// 课程封面
        /// </summary>
        public string CourseCoverImage
        {
            // Reading returns GetImage's result for the stored value with fixed arguments (376,
            // 288, false, ZoomType.Fill, "000000"). The string read back therefore differs from
            // the one assigned. The call repeats on every read, including each refresh that the
            // setter's notification causes.
            get
            {
                return CustomeIamgeUrl.GetImage(_courseCoverImage, 376, 288, false, ZoomType.Fill, "000000");
            }
            set
            {
                // Stores the raw value unchanged; the conversion happens only in the getter.
                _courseCoverImage = value;
                this.RaisePropertyChanged(() => CourseCoverImage);
            }
        }

        private string _courseGrade;
        /// <summary>
        /// 课程年级
        /// </summary>
        public string CourseGrade
        {
            get { return this._courseGrade; }
            set
            {
                this._courseGrade = value;
                this.RaisePropertyChanged(() => CourseGrade);
            }
        }

        private string _courseName;
        /// <summary>
        /// 课程学科名称
        /// </summary>
        public string CourseName
        {
            get { return this._courseName; }
            set
            {
                this._courseName = value;
                this.RaisePropertyChanged(() => CourseName);
            }
        }

        /// <summary>
        /// The sign-up count is a string, so it is displayed as given, and any sorting or comparing
        /// of entries by it would be textual.
        /// </summary>
        private string _signNumber;
        /// <summary>
        /// 报名人数
        /// </summary>
        public string SignNumber
        {
            get { return this._signNumber; }
            set
            {
                this._signNumber = value;
                this.RaisePropertyChanged(() => SignNumber);
            }
        }

        private string _startDate;
        /// <summary>
        /// 开课日期
        /// </summary>
        public string StartDate
        {
            get { return this._startDate; }
            set
            {
                this._startDate = value;
                this.RaisePropertyChanged(() => StartDate);
            }
        }

        private string _endDate;
        /// <summary>
        /// 结课日期
        /// </summary>
        public string EndDate
        {
            get { return this._endDate; }
            set { this._endDate = value;
            this.RaisePropertyChanged(() => EndDate);
            }
        }

        private string _courseTimeSpan;
        /// <summary>
        /// 课程时间
        /// </summary>
        public string CourseTimeSpan
        {
            get { return this._courseTimeSpan; }
            set { this._courseTimeSpan = value;
            this.RaisePropertyChanged(() => CourseTimeSpan);
            }
        }


        private DateTime _nextCourseTime;
        /// <summary>
        /// 下一节课时间
        /// </summary>
        public DateTime NextCouseTime
        {
            get { return this._nextCourseTime; }
            // Defaults to DateTime.MinValue until set. NextCouseTime is the name the notification
            // reports and the name bindings must use.
            set { this._nextCourseTime = value;
                this.RaisePropertyChanged(() => NextCouseTime);
            }
        }

        
        private string _id;
        /// <summary>
        /// 课程编号
        /// </summary>
        public string Id
        {
            get { return this._id; }
            set { this._id = value;
            this.RaisePropertyChanged(() => Id);
            }
        }

        private CourseState _courseState;
        /// <summary>
        /// 课程状态
        /// </summary>
        public CourseState CourseState
        {
            get { return this._courseState; }
            // The state is stored and announced exactly as assigned; nothing in this class changes
            // it as dates pass.
            set { this._courseState = value;
            this.RaisePropertyChanged(() => CourseState);
            }
        }

        /// <summary>
        /// 单击课程项
        /// </summary>
        public ICommand ClickCommand { get; set; }
        
    }
}
