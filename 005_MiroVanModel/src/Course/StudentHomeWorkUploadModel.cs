/*
 * Represents one uploaded homework entry for binding, with ids, student display data, times and a
 * bucket-relative file path, each setter raising PropertyChanged through MvvmLight's
 * ViewModelBase. A RelayCommand created in the constructor forwards execution to
 * DownLoadHomeWorkAction, a delegate the view assigns afterwards. The command exists from
 * construction, while the work it performs depends on whatever delegate is present when it runs.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Windows.Input;

namespace MiroVan.Model.Course
{
    public class StudentHomeWorkUploadModel: ViewModelBase
    {
        /// <summary>
        /// 学生作业关联表主键
        /// </summary>
        private string _id;

        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // The lambda lets ViewModelBase take the name from the expression, so a rename
                // keeps the notification correct.
                RaisePropertyChanged(()=>Id);
            }
        }

        /// <summary>
        /// 学生id
        /// </summary>
        private string _studentId;

        public string StudentId
        {
            get { return _studentId; }
            set
            {
                _studentId = value;
                RaisePropertyChanged(()=>StudentId);
            }
        }

        /// <summary>
        /// No doc comment, but handled like the other strings: stored, then notified.
        /// </summary>
        private string _studentName;

        public string StudentName
        {
            get { return _studentName; }
            set
            {
                _studentName = value;
                RaisePropertyChanged(()=>StudentName);
            }
        }

        /// <summary>
        /// 家长Id
        /// </summary>
        private string _parentId;

        public string ParentId
        {
            get { return _parentId; }
            set
            {
                _parentId = value;
                RaisePropertyChanged(()=>ParentId);
            }
        }

        /// <summary>
        /// 头像
        /// </summary>
        private string _avatar;

        public string Avatar
        {
            get { return _avatar; }
            set
            {
                _avatar = value;
                RaisePropertyChanged(()=>Avatar);
            }
        }

        /// <summary>
        /// Kept as text like ModifyTime; nothing here parses or orders either value.
        /// </summary>
        private string _createTime;

        public string CreateTime
        {
            get { return _createTime; }
            set
            {
                _createTime = value;
                RaisePropertyChanged(()=>CreateTime);
            }
        }

        /// <summary>
        /// 修改时间
        /// </summary>
        private string _modifyTime;

        public string ModifyTime
        {
            get { return _modifyTime; }
            set
            {
                _modifyTime = value;
                RaisePropertyChanged(()=>ModifyTime);
            }
        }

        /// <summary>
        /// 作业信息表主键
        /// </summary>
        private string _workInfoId;
        /// <summary>
        /// 作业信息表主键
        /// </summary>
        public string WorkInfoId
        {
            get { return _workInfoId; }
            set
            {
                _workInfoId = value;
                RaisePropertyChanged(()=>WorkInfoId);
            }
        }

        /// <summary>
        /// 文件相对于Bucket的路径，可用于拼接获取文件的请求Url
        /// </summary>
        private string _fileUrl;

        /// <summary>
        /// No host or prefix is added here; any Url building from this relative path happens in
        /// callers.
        /// </summary>
        public string FileUrl
        {
            get { return _fileUrl; }
            set
            {
                _fileUrl = value;
                RaisePropertyChanged(()=>FileUrl);
            }
        }

        /// <summary>
        /// 下载命令
        /// </summary>
        public ICommand DownLoadCommand { get; set; }

        /// <summary>
        /// 下载视图关联的Action
        /// </summary>
        public Action DownLoadHomeWorkAction { get; set; }

        /// <summary>
        /// Wires the command once; because DownLoadCommand has a public setter, a caller that
        /// replaces it also drops this wiring to DowLoadAction.
        /// </summary>
        public StudentHomeWorkUploadModel()
        {
            // Created without a can-execute predicate, so a bound button stays enabled even while
            // no download action is assigned.
            DownLoadCommand = new RelayCommand(DowLoadAction);
        }

        /// <summary>
        /// Forwards to the delegate the view assigned; with none assigned, running the command does
        /// nothing instead of throwing NullReferenceException.
        /// </summary>
        private void DowLoadAction()
        {
            if (DownLoadHomeWorkAction!=null)
            {
                DownLoadHomeWorkAction();
            }
        }
    }
}
