/*
 * Holds one courseware file's details for display. Every setter stores the value and raises a
 * change notification naming its property, so a bound view refreshes.
 */
using GalaSoft.MvvmLight;

namespace MiroVan.Model.Course
{
    /// <summary>
    /// 课件模型
    /// </summary>
    public class CourseWareModel : ObservableObject
    {
        private string _id;
        /// <summary>
        /// 编号
        /// </summary>
        public string Id
        {
            get { return this._id; }
            set { this._id = value;
            this.RaisePropertyChanged(() => Id);
            }
        }

        private string _courseWareName;
        /// <summary>
        /// 课件名
        /// </summary>
        public string CourseWare
        {
            // The backing field is _courseWareName, but the property and its notification are
            // named CourseWare, so views must bind to CourseWare.
            get { return this._courseWareName; }
            set { this._courseWareName = value;
            this.RaisePropertyChanged(() => CourseWare);
            }
        }

        private string _shortCourseWareName;
        /// <summary>
        /// 课件短名
        /// </summary>
        public string ShortCourseWareName
        {
            // The short name is a separate field set by the caller and is not cut from CourseWare
            // here, so the two can differ.
            get { return this._shortCourseWareName; }
            set { this._shortCourseWareName = value;
            this.RaisePropertyChanged(() => ShortCourseWareName);
            }
        }


        private string _uploadDate;
        /// <summary>
        /// 上传日期
        /// </summary>
        public string UploadDate
        {
            get { return this._uploadDate; }
            set { this._uploadDate = value;
            this.RaisePropertyChanged(() => UploadDate);
            }
        }

        private string _uploadUserName;
        /// <summary>
        /// 上传用户名
        /// </summary>
        public string UploadUserName
        {
            get { return this._uploadUserName; }
            set { this._uploadUserName = value;
            this.RaisePropertyChanged(() => UploadUserName);
            }
        }

        private string _fileUrl;
        /// <summary>
        /// 课件文件路径
        /// </summary>
        public string FileUrl
        {
            // FileUrl is stored as given, with no check that it is a valid path or address.
            get { return this._fileUrl; }
            set { this._fileUrl = value;
            this.RaisePropertyChanged(() => FileUrl);
            }
        }
    }
}
