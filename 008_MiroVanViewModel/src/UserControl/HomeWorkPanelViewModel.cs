/*
 * Shows one homework item and runs its delete and download commands. The delete command builds a
 * confirmation popup view model and sends it through Messenger on the delete-popup token.
 * Confirming calls the action given to SetDelteCommand with the homework Id. The download command
 * gets the shared downloader and creates a download property for the homework file URL. It
 * attaches start and completion handlers that show a notice popup on the UI thread, then starts
 * the download. HomeWorkModel must be set before either command runs.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.CommonHelper.FileOperator.FilDownLoad;
using MiroVan.Model.Course;


namespace MiroVan.ViewModel.UserControl
{
    /// <summary>
    /// 作业显示单元
    /// </summary>
    public class HomeWorkPanelViewModel : ViewModelBase
    {
        /// <summary>
        /// HomeWork实体
        /// </summary>
        private HomeWorkModel _homeWorkModel;

        /// <summary>
        /// 删除命令
        /// </summary>
        private ICommand _deleteCommand;

        /// <summary>
        /// 下载命令
        /// </summary>
        private ICommand _downLoadCommand;

        /// <summary>
        /// HomeWork实体
        /// </summary>
        public HomeWorkModel HomeWorkModel
        {
            get { return _homeWorkModel; }
            set
            {
                _homeWorkModel = value;
                RaisePropertyChanged(() => HomeWorkModel);
            }
        }
        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return _deleteCommand; }
            set
            {
                _deleteCommand = value;
                RaisePropertyChanged(() => DeleteCommand);
            }
        }
        /// <summary>
        /// 下载命令
        /// </summary>
        public ICommand DownLoadCommand
        {
            get { return _downLoadCommand; }
            set
            {
                _downLoadCommand = value;
                RaisePropertyChanged(() => DownLoadCommand);
            }
        }
        /// <summary>
        /// HomeWorkPanelViewModel构造函数
        /// </summary>
        public HomeWorkPanelViewModel()
        {
            // HomeWorkModel is read when the command runs, not at construction, so it must be set
            // before a delete is clicked.
            DeleteCommand = new RelayCommand(
                () =>
                {

                    var waterMarkPopup = new InformationPopupViewModel()
                    {
                        InfomationText = $"确定删除 \"{HomeWorkModel.HomeWorkName}\"？",
                        IsOpen = true,
                    };
                    // Confirming closes the popup first, then passes the homework Id to the action
                    // from SetDelteCommand; if no action was set, nothing is deleted.
                    waterMarkPopup.SetCommiteAction(() =>
                    {
                        waterMarkPopup.IsOpen = false;
                        _deleteAction?.Invoke(HomeWorkModel.Id);
                    });
                    // The popup is not shown here; it is handed to whichever receiver listens on
                    // TokenDeletePopup.
                    Messenger.Default.Send(new MessengerTransmissionModel
                    {
                        TransmissionData = waterMarkPopup
                    }, ConfigurationHelper.TokenDeletePopup);
                });
            DownLoadCommand = new RelayCommand(async () => await SetDownLoadCommand());
        }
        /// <summary>
        /// 删除事件
        /// </summary>
        private Action<string> _deleteAction;
        /// <summary>
        /// 设置作业删除action
        /// </summary>
        public void SetDelteCommand(Action<string> action)
        {
            _deleteAction = action;
        }
        /// <summary>
        /// 下载作业文件
        /// </summary>
        private async System.Threading.Tasks.Task SetDownLoadCommand()
        {
            // FileDownLoadCore supplies the downloader, while the property object created for the
            // homework file URL carries the start and completion events.
            var fileDownLoader = await FileDownLoadCore.GetCurrentAsyncs();
            var fileDownLoadProperty = FileDownLoader.CreateFileDownLoadProperty(_homeWorkModel.UploadFileUrl);
            // Handlers are attached before StartDownLoad so that the start notice cannot be
            // missed.
            fileDownLoadProperty.OnStartDownLoad += (sender, args) =>
            {
                // Dispatcher.Invoke runs the popup on the UI thread, whichever thread raises the
                // event.
                System.Windows.Application.Current.Dispatcher.Invoke(()=>
                {
                    PopupHandler.WaterMarkPopup($"作业 \"{_homeWorkModel.HomeWorkName}\" 已开始下载，请到下载中心查看。", 3000);
                });
            };
            fileDownLoadProperty.OnCompleted += (sender, args) =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    PopupHandler.WaterMarkPopup($"作业 \"{_homeWorkModel.HomeWorkName}\" 下载完成，请到下载中心查看。", 3000);
                });
            };
            await fileDownLoader.StartDownLoad(fileDownLoadProperty);
        }
    }
}
