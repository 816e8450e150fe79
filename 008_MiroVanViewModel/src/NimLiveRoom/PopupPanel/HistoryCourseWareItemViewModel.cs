/*
 * Represents one earlier courseware entry in a lesson's history list. Its Use command makes sure a
 * local copy exists, downloading it once through NimDocumentLibHelper when needed, then sends the
 * saved file info on the LiveRoomUseImage token. IsEnable stays false while this runs, which keeps
 * a bound button from starting a second download.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using NIM.DocTransition;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;

namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
    public class HistoryCourseWareItemViewModel : ViewModelBase
    {
        private string _courseWareName;

        public string CourseWareName
        {
            get { return _courseWareName; }
            set
            {
                _courseWareName = value;
                RaisePropertyChanged(() => CourseWareName);
            }
        }

        private string _courseWareId;

        public string CourseWareId
        {
            get { return _courseWareId; }
            set
            {
                _courseWareId = value;
                RaisePropertyChanged(() => CourseWareId);
            }
        }

        private bool _isEnable;

        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                _isEnable = value;
                RaisePropertyChanged(() => IsEnable);
            }
        }

        public ICommand UseCommand { get; set; }

        public HistoryCourseWareItemViewModel()
        {
            UseCommand = new RelayCommand(UseAction);
            IsEnable = true;
        }

        /// <summary>
        /// IsDownLoad and FileSaveInfo act as a cache, so later uses skip the download.
        /// </summary>
        public bool IsDownLoad { get; set; }

        public FileSaveInfo FileSaveInfo { get; set; }

        public DocTransInfo DocTrans { get; set; }

        /// <summary>
        /// If the download yields null, a popup is shown, the item is re-enabled and IsDownLoad
        /// stays false, so the next click tries again. On success the file info is cached before
        /// being sent.
        /// </summary>
        private async void UseAction()
        {
            IsEnable = false;
            if (!IsDownLoad)
            {
                var helper = new NimDocumentLibHelper();
                FileSaveInfo = await helper.DownLoadFileAsync(DocTrans);
                if (FileSaveInfo == null)
                {
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "未获取到该文件信息");
                    IsEnable = true;
                    return;
                }
                IsDownLoad = true;
            }
            Messenger.Default.Send(new MessengerTransmissionModel()
            {
                TransmissionData = FileSaveInfo
            }, ConfigurationHelper.LiveRoomUseImage);
            IsEnable = true;
        }

        /// <summary>
        /// Shows a popup on the same TokenLiveInfoPopup channel used for other live-room notices.
        /// </summary>
        private void NotifyWithOutAction(LiveCommonMessageType messgeType, string message)
        {
            var model = new CommonMessageModel()
            {
                CommonMessageType = messgeType,
                Message = message
            };
            Messenger.Default.Send(new MessengerTransmissionModel()
            {
                TransmissionData = model
            }, ConfigurationHelper.TokenLiveInfoPopup);
        }
    }
}
