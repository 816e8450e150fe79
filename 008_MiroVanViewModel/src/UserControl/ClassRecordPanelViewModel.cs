/*
 * Holds the text shown on one class-record panel, namely colour, numbering, content and record
 * time. It also holds the course id, class-log id and lesson index that identify the record. Every
 * setter raises a change notification, even when the value hasn't changed. Its command builds an
 * UploadPopupViewModel from those identifiers and sends it on the upload-popup token, so the popup
 * opens only if something listens for that token.
 */
using GalaSoft.MvvmLight;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;

namespace MiroVan.ViewModel.UserControl
{
    public class ClassRecordPanelViewModel:ViewModelBase
    {
        private string _backgroundColor;
        /// <summary>
        /// 背景颜色
        /// </summary>
        public string BackGroundCorlor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                RaisePropertyChanged(() => BackGroundCorlor);
            }
        }

        private string _numbering;
        /// <summary>
        /// 编号
        /// </summary>
        public string Numbering
        {
            get { return _numbering; }
            set
            {
                _numbering = value;
                RaisePropertyChanged(()=>Numbering);
            }
        }

        private string _content;
        /// <summary>
        /// 内容
        /// </summary>
        public string Content
        {
            get { return _content; }
            set
            {
                _content = value;
                RaisePropertyChanged(()=>Content);
            }
        }

        private string _recordTime;
        /// <summary>
        /// 纪要时间
        /// </summary>
        public string RecordTime
        {
            get { return _recordTime; }
            set
            {
                _recordTime = value;
                RaisePropertyChanged(()=>RecordTime);
            }
        }

        //课程id
        private string _courseId;
        public string CourseId
        {
            get { return _courseId; }
            set { _courseId = value;
                RaisePropertyChanged(() => CourseId);
            }
        }

        //上课id
        private string _takeClassLogId;
        public string TakeClassLogId
        {
            get { return _takeClassLogId; }
            set { _takeClassLogId = value;
                RaisePropertyChanged(() => TakeClassLogId);
            }
        }

        //课程第几节课
        private int _courseIndex;
        public int CourseIndex
        {
            get { return _courseIndex; }
            set { _courseIndex = value;
                RaisePropertyChanged(() => CourseIndex);
            }
        }

        public ICommand OpenUploadPopupCommand { get; set; }

        public ClassRecordPanelViewModel()
        {
            // The RelayCommand has no can-execute check, so the command is always enabled, even
            // before CourseId or TakeClassLogId are set.
            OpenUploadPopupCommand=new RelayCommand(OpenUploadPopupAction);
        }

        private void OpenUploadPopupAction()
        {
            // The identifiers are read when the command runs, so values set after construction
            // still reach the popup. The popup model travels in TransmissionData, and the
            // message's other fields keep their defaults.
            var vm=new UploadPopupViewModel(CourseId,TakeClassLogId,CourseIndex);

            var viewModel = new MessengerTransmissionModel
            {
                TransmissionData = vm,
            };
            Messenger.Default.Send(viewModel,ConfigurationHelper.TokenShowUploadPopup);
        }
    }
}
