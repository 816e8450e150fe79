/*
 * Holds one homework assignment for display. Each scalar setter stores the value and raises a
 * change notification so a bound view refreshes. The class derives from ViewModelBase rather than
 * ObservableObject; in MVVM Light, ViewModelBase adds view-model features on top of the same
 * notification support. The list of student submissions is a plain property that raises no
 * notification and is null until assigned.
 */
using GalaSoft.MvvmLight;
using System.Collections.Generic;

namespace MiroVan.Model.Course
{
    /// <summary>
    /// 作业模型
    /// </summary>
    public class HomeWorkModel : ViewModelBase
    {
        private string _id;
        /// <summary>
        /// 编号
        /// </summary>
        public string Id
        {
            get { return this._id; }
            set
            {
                this._id = value;
                // The notification is raised on every assignment, even when the value is
                // unchanged. The lambda keeps the notified name in step with the property name.
                this.RaisePropertyChanged(() => Id);
            }
        }

        private string _homeWorkName;
        /// <summary>
        /// 作业名称
        /// </summary>
        public string HomeWorkName
        {
            get { return this._homeWorkName; }
            set
            {
                this._homeWorkName = value;
                this.RaisePropertyChanged(() => HomeWorkName);
            }
        }

        private string _shortHomeWorkName;
        /// <summary>
        /// 作业短名
        /// </summary>
        public string ShortHomeWorkName
        {
            get { return this._shortHomeWorkName; }
            set
            {
                // ShortHomeWorkName is independent of HomeWorkName; nothing here derives one from
                // the other.
                this._shortHomeWorkName = value;
                this.RaisePropertyChanged(() => ShortHomeWorkName);
            }
        }


        private string _uploadDate;
        /// <summary>
        /// 上传日期
        /// </summary>
        public string UploadDate
        {
            get { return this._uploadDate; }
            set
            {
                this._uploadDate = value;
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
            set
            {
                this._uploadUserName = value;
                this.RaisePropertyChanged(() => UploadUserName);
            }
        }


        private string _uploadFileUrl;
        /// <summary>
        /// 上传文件路径
        /// </summary>
        public string UploadFileUrl
        {
            get { return this._uploadFileUrl; }
            set
            {
                // The upload path is stored without validation, so a null or empty value is kept
                // as is.
                this._uploadFileUrl = value;
                this.RaisePropertyChanged(() => UploadFileUrl);
            }
        }


        private string _description;
        /// <summary>
        /// 作业描述
        /// </summary>
        public string Description
        {
            get { return this._description; }
            set
            {
                this._description = value;
                this.RaisePropertyChanged(() => Description);
            }
        }


        /// <summary>
        /// 学生作业列表
        /// </summary>
        public List<StudentHomeWorkUploadModel> StudentHomeWorkUploadModels { get; set; }


    }
}
