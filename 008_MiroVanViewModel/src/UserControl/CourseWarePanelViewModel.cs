/*
 * View model for one courseware panel: it holds the courseware being shown and exposes a delete
 * command and a download command for its view. Deleting only asks for confirmation: a popup view
 * model is sent through the MVVM Light messenger, and confirming it passes the courseware Id to a
 * callback the owner registers through SetDelteCommand. Downloading gets the shared download core,
 * builds a download request from the file URL, and shows watermark popups on the UI thread when
 * the download starts and when it completes. CourseWareModel must be set before either command
 * runs, because both read it when executed.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows.Input;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.CommonHelper.FileOperator.FilDownLoad;
using MiroVan.Model.Course;

namespace MiroVan.ViewModel.UserControl
{
    public class CourseWarePanelViewModel : ViewModelBase
    {
        public CourseWareModel CourseWareModel
        {
            get { return _courseWareModel; }
            set
            {
                _courseWareModel = value;
                RaisePropertyChanged(() => CourseWareModel);
            }
        }

        public ICommand DeleteCommand
        {
            get { return _deleteCommand; }
            set
            {
                _deleteCommand = value;
                RaisePropertyChanged(() => DeleteCommand);
            }
        }

        public ICommand DownLoadCommand
        {
            get { return _downLoadCommand; }
            set
            {
                _downLoadCommand = value;
                RaisePropertyChanged(() => DownLoadCommand);
            }
        }

        #region 

        private CourseWareModel _courseWareModel;
        private ICommand _deleteCommand;
        private ICommand _downLoadCommand;
        /// <summary>
        /// Callback that performs the actual deletion, set by the owner; while it is null,
        /// confirming the popup only closes it.
        /// </summary>
        private Action<string> _deleteAction;
        #endregion

        public CourseWarePanelViewModel()
        {
            // The command removes nothing itself; it builds a confirmation popup whose text names
            // the courseware, using CourseWareModel as it is when the command runs.
            DeleteCommand = new RelayCommand(() =>
            {
                InformationPopupViewModel popupViewModel = new InformationPopupViewModel() { InfomationText = $"确定删除 \"{CourseWareModel.CourseWare}\"？", IsOpen = true };
                popupViewModel.SetCommiteAction(() =>
                {
                    popupViewModel.IsOpen = false;
                    // The popup is closed before the owner's callback receives the Id.
                    _deleteAction?.Invoke(CourseWareModel.Id);
                });
                // Only a recipient registered for TokenDeletePopup receives the popup and can
                // display it.
                Messenger.Default.Send(new MessengerTransmissionModel() { TransmissionData = popupViewModel }, ConfigurationHelper.TokenDeletePopup);
            });

            // The async lambda lets the command start the download without the command's caller
            // awaiting it.
            DownLoadCommand = new RelayCommand(async () => { await SetDownLoadCommand(); });
        }

        public void SetDelteCommand(Action<string> action)
        {
            _deleteAction = action;
        }

        private async System.Threading.Tasks.Task SetDownLoadCommand()
        {
            FileDownLoadCore downLoad = await FileDownLoadCore.GetCurrentAsyncs();
            var fileDownLoadProperty = FileDownLoader.CreateFileDownLoadProperty(_courseWareModel.FileUrl);
            // Handlers are attached before StartDownLoad is called so the start event is not
            // missed; Dispatcher.Invoke moves the popup onto the UI thread, since these events may
            // be raised from another thread.
            fileDownLoadProperty.OnStartDownLoad += (sender, args) =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    PopupHandler.WaterMarkPopup($"课件 \"{_courseWareModel.CourseWare}\" 已开始下载，请到下载中心查看。", 3000);
                });
            };

            fileDownLoadProperty.OnCompleted += (sender, args) =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    PopupHandler.WaterMarkPopup($"课件 \"{_courseWareModel.CourseWare}\" 下载完成，请到下载中心查看。", 3000);
                });
            };


            await downLoad.StartDownLoad(fileDownLoadProperty);
        }
    }
}
