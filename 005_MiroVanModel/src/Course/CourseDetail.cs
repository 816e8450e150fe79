/*
 * Holds one course's details for display and raises a change notification from every setter, so a
 * bound view refreshes whenever any field changes. Values are stored as given, with no checking or
 * conversion. The count and both prices keep their language default of 0 until set, and the
 * strings stay null.
 */
using GalaSoft.MvvmLight;

namespace MiroVan.Model.Course
{
    /// <summary>
    /// 课程详情类
    /// </summary>
    public class CourseDetail : ObservableObject
    {
        private string _id;
        /// <summary>
        /// 课程编号
        /// </summary>
        public string Id
        {
            get { return this._id; }
            set
            {
                this._id = value;
                // Each setter raises the notification after storing, without comparing values, so
                // assigning an equal value still triggers a refresh. The lambda lets the base
                // class read the property name, which keeps the name correct if the property is
                // renamed.
                this.RaisePropertyChanged(() => Id);
            }
        }

        private string _gradeName;
        /// <summary>
        /// 年级名称
        /// </summary>
        public string GradeName
        {
            get { return this._gradeName; }
            set
            {
                this._gradeName = value;
                this.RaisePropertyChanged(() => GradeName);
            }
        }

        private string _subjectName;
        /// <summary>
        /// 学科名称
        /// </summary>
        public string SubjectName
        {
            get { return this._subjectName; }
            set { this._subjectName = value;
            this.RaisePropertyChanged(() => SubjectName);
            }
        }

        private int _totalClassTimeCount;
        /// <summary>
        /// 课程总时长
        /// </summary>
        public int TotalClassTimeCount
        {
            get { return this._totalClassTimeCount; }
            // The count is an int and defaults to 0, so a view cannot tell an unset course from
            // one whose total is zero.
            set { this._totalClassTimeCount = value;
            this.RaisePropertyChanged(() => TotalClassTimeCount);
            }
        }

        private decimal _price;
        /// <summary>
        /// 课程费用
        /// </summary>
        public decimal Price
        {
            get { return this._price; }
            // Price and OriginalPrice are independent decimals. Nothing here requires Price to be
            // at most OriginalPrice or derives one from the other.
            set { this._price = value;
            this.RaisePropertyChanged(() => Price);
            }
        }

        private decimal _originalPrice;
        /// <summary>
        /// 原始课程价格
        /// </summary>
        public decimal OriginalPrice
        {
            get { return this._originalPrice; }
            set { this._originalPrice = value;
            this.RaisePropertyChanged(() => OriginalPrice);
            }
        }

        private string _personalPrice;
        /// <summary>
        /// 订单学生收费
        /// </summary>
        public string PersonalPrice
        {
            get { return this._personalPrice; }
            // Unlike the two decimal prices, PersonalPrice is a string. It is shown as given and
            // cannot be compared or summed with them without parsing.
            set { this._personalPrice = value;
            this.RaisePropertyChanged(() => PersonalPrice);
            }
        }

        private string _courseDate;
        /// <summary>
        /// 课次时间
        /// </summary>
        public string CourseDate
        {
            get { return this._courseDate; }
            set { this._courseDate = value;
            this.RaisePropertyChanged(() => CourseDate);
            }
        }

        private string _courseTimeSpan;
        /// <summary>
        /// 课次时长
        /// </summary>
        public string CourseTimeSpan
        {
            get { return this._courseTimeSpan; }
            // CourseDate and CourseTimeSpan are separate strings, and no end time is calculated
            // from them here.
            set { this._courseTimeSpan = value;
            this.RaisePropertyChanged(() => CourseTimeSpan);
            }
        }

        private string _detail;
        /// <summary>
        /// 课程详情
        /// </summary>
        public string Detail
        {
            get { return this._detail; }
            set { this._detail = value;
            this.RaisePropertyChanged(() => Detail);
            }
        }

        private string _courseType;
        /// <summary>
        /// 课程形式
        /// </summary>
        public string CourseType
        {
            get { return this._courseType; }
            set { this._courseType = value;
            this.RaisePropertyChanged(() => CourseType);
            }
        }


    }
}
