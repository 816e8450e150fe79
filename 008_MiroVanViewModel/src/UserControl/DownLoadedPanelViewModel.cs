/*
 * Backs one row in a list of finished downloads. The constructor builds the display model from the
 * download record and wires two commands: one reveals the file in Explorer, the other asks before
 * deleting it. Each prompt is a popup view model sent through the messenger under the delete-popup
 * token. On confirmation the popup closes, the record is removed through the shared
 * FileDownLoadCore, and the callback from SetDelteAction runs. SetOtherInfo fills the serial
 * number and row colour after construction.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.CommonHelper.FileOperator.FilDownLoad;
using MiroVan.Model.DownLoad;

namespace MiroVan.ViewModel.UserControl
{
    public class DownLoadedPanelViewModel
    {
        #region Property

        /// <summary>
        ///     下载信息模型
        /// </summary>
        public DownLoadingInfoModel DownLoadingInfoModel { get; set; }

        /// <summary>
        ///     背景色
        /// </summary>
        public string AlterBackGroundCorlor { get; set; }

        /// <summary>
        ///     打开文件所在文件夹
        /// </summary>
        public ICommand OpenFileFodlerCommand { get; set; }

        /// <summary>
        ///     删除文件
        /// </summary>
        public ICommand DeleteFileCommand { get; set; }

        #endregion

        #region Field

        /// <summary>
        ///     文件下载属性
        /// </summary>
        private readonly FileDownLoadProperty _fileDownLoadProperty;

        /// <summary>
        /// Stays null until SetDelteAction is called; deletion still goes ahead then, with nobody
        /// notified.
        /// </summary>
        private Action _afterDeletedAction;

        #endregion

        #region Construct

        public DownLoadedPanelViewModel(FileDownLoadProperty fileDownLoadProperty)
        {
            _fileDownLoadProperty = fileDownLoadProperty;
            OpenFileFodlerCommand = new RelayCommand(() =>
            {
                // Joins the download directory and the file name, then turns forward slashes into
                // backslashes so Explorer gets a Windows path.
                var path = (ConfigurationHelper.DownLoadingDic +
                            _fileDownLoadProperty.FileName).Replace('/', '\\');
                // If the file is gone, the user is told the entry will be removed, and confirming
                // does the same deletion as DeleteFileCommand.
                if (!System.IO.File.Exists(path))
                {
                    var popup = new InformationPopupViewModel()
                    {
                        InfomationText = "文件不存在，该列表项将被移除！",
                        IsOpen = true
                    };
                    popup.SetCommiteAction(async () =>
                    {
                        // The popup is closed first, before the awaited deletion and callback run.
                        popup.IsOpen = false;
                        var fileDownLoadCore = await FileDownLoadCore.GetCurrentAsyncs();
                        await fileDownLoadCore.CompletedDeleteFile(_fileDownLoadProperty);
                        _afterDeletedAction?.Invoke();
                    });
                    Messenger.Default.Send(new MessengerTransmissionModel
                    {
                        TransmissionData = popup
                    }, ConfigurationHelper.TokenDeletePopup);
                }
                else
                {
                    // "/select," followed by the quoted path opens the containing folder with the
                    // file highlighted; the quotes keep paths with spaces as one argument.
                    var param = "/select,\"" + path + "\"";
                    System.Diagnostics.Process.Start("explorer.exe", param);
                }
            });
            DeleteFileCommand = new RelayCommand(() =>
            {
                var popup = new InformationPopupViewModel()
                {
                    InfomationText = "确定删除？",
                    IsOpen = true
                };
                popup.SetCommiteAction(async () =>
                {
                    popup.IsOpen = false;
                    var fileDownLoadCore = await FileDownLoadCore.GetCurrentAsyncs();
                    await fileDownLoadCore.CompletedDeleteFile(_fileDownLoadProperty);
                    _afterDeletedAction?.Invoke();
                });
                // Only receivers registered for this token get the popup to show.
                Messenger.Default.Send(new MessengerTransmissionModel
                {
                    TransmissionData = popup
                }, ConfigurationHelper.TokenDeletePopup);
            });
            InitInfo();
        }

        /// <summary>
        ///     初始化信息模型
        /// </summary>
        private void InitInfo()
        {
            DownLoadingInfoModel = new DownLoadingInfoModel
            {
                Id = _fileDownLoadProperty.FileId,
                DownLoadTime = Utils.GetCloseTodayDate(_fileDownLoadProperty.FileDownLoadTime),
                FileSize = _fileDownLoadProperty.FileSize.ToString("#.#") +
                           _fileDownLoadProperty.FileSizeUnit
            };
            // Drops the first character of the stored name; an empty name would make Substring
            // throw.
            DownLoadingInfoModel.FileName = _fileDownLoadProperty.FileName.Substring(1);
            DownLoadingInfoModel.ShortFileName =
                Utils.StringCutting(DownLoadingInfoModel.FileName, 15, 12, "...");
        }

        #endregion

        #region Public Method

        /// <summary>
        ///     设置背景色，序号
        /// </summary>
        public void SetOtherInfo(int serialNumber)
        {
            // Pads single digits to two places, so 7 becomes "07" while 12 stays "12".
            DownLoadingInfoModel.SerialNumber = serialNumber < 10
                ? $"0{serialNumber}"
                : serialNumber.ToString();
            // Even and odd rows get alternating shades for striped rows.
            AlterBackGroundCorlor = serialNumber % 2 == 0 ? "#fbfbfb" : "#f6f6f6";
        }

        /// <summary>
        /// A later call replaces the earlier callback rather than adding to it.
        /// </summary>
        public void SetDelteAction(Action afterDeleteAction)
        {
            _afterDeletedAction = afterDeleteAction;
        }

        #endregion
    }
}
