/*
 * Lists the current class session's documents and starts new uploads, reporting each step to the
 * rest of the app through MVVM Light Messenger tokens. InitDocumentInfo filters the global
 * document list down to this session once. It wraps each entry in a
 * FileUploadWithTranscodingViewModel whose starting state comes from GetFileState.
 * FileUploadAction builds the same kind of item for a file the user picks, awaits its upload and
 * sets the prompt text from the result. Items made on either path get the same three handlers,
 * which forward completion, cancellation and transcoding events as messages.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using NIM.DocTransition;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;

namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
    public class LivingRoomDocumentLibViewModel : ViewModelBase
    {
        #region 字段定义

        private readonly NimDocumentLibHelper _domentHelper = new NimDocumentLibHelper();
        private List<DocumentInfo> _documentList = new List<DocumentInfo>();
        /// <summary>
        /// Read once when the view model is built, while InitDocumentList reads TakeClassLogId
        /// again, so the two can differ if the session changes in between.
        /// </summary>
        private readonly string _classId = LiveGlobalInfoProvider.TakeClassLogId;
        /// <summary>
        /// Guards InitDocumentInfo so that _documentList, which is never cleared, is filled only
        /// once.
        /// </summary>
        private bool _isInited;
        private string _promptColorHexString;
        private string _promptString;
        private readonly int _maxRecordNumber = 30;
        private bool _isButtonEnable = true;
        private bool _isEnd;
        #endregion

        #region 属性定义

        /// <summary>
        /// 上传提示文本色值
        /// </summary>
        public string PromptColorHexString
        {
            get { return _promptColorHexString; }
            set
            {
                _promptColorHexString = value;
                RaisePropertyChanged(() => PromptColorHexString);
            }
        }


        /// <summary>
        /// 上传提示文本
        /// </summary>
        public string PromptString
        {
            get { return _promptString; }
            set
            {
                _promptString = value;
                RaisePropertyChanged(() => PromptString);
            }
        }

        /// <summary>
        /// Cleared while a Word file is being converted and uploaded, and set back once StartUpload
        /// returns, whatever its result.
        /// </summary>
        public bool IsButtonEnable
        {
            get { return _isButtonEnable; }
            set
            {
                _isButtonEnable = value;
                RaisePropertyChanged(() => IsButtonEnable);
            }
        }


        /// <summary>
        /// 已经下载的文档列表,命令需要识别文档Url
        /// </summary>
        public List<FileSaveInfo> DocumentDowloadList { get; private set; }

        #endregion

        #region 命令定义

        /// <summary>
        /// 文件上传命令
        /// </summary>
        public ICommand FileUploadCommand { get; set; }


        #endregion

        #region 构造函数

        /// <summary>
        /// Sets the default grey prompt before any upload, so the panel shows the allowed types
        /// from the start.
        /// </summary>
        public LivingRoomDocumentLibViewModel()
        {
            SetNormalPrompt();
            FileUploadCommand = new RelayCommand(FileUploadAction);
        }

        #endregion

        /// <summary>
        /// 初始化文档数据
        /// </summary>
        /// <returns></returns>
        public List<FileUploadWithTranscodingViewModel> InitDocumentInfo()
        {
            // Only the first call builds and returns the items. Later calls return null, so
            // callers must treat null as already initialised rather than as an empty session.
            if (!_isInited)
            {
                InitDocumentList();
                var fileUploadWithTranscodingViewModels = CreateFileUploadPanelViewModel();
                _isInited = true;
                return fileUploadWithTranscodingViewModels;
            }
            return null;
        }


        #region 数据初始化
        /// <summary>
        /// 初始化文档数据
        /// </summary>
        private void InitDocumentList()
        {
            // Null until the first InitDocumentInfo call. Download records match the session by a
            // case-sensitive Equals, while the documents below are compared ignoring case.
            DocumentDowloadList = LiveGlobalInfoProvider.DocumentDowloadList.Where
            (
                s => s.TakeClassId.Equals(LiveGlobalInfoProvider.TakeClassLogId)).ToList();

            foreach (var item in LiveGlobalInfoProvider.DocumentList)
            {
                // Entries with no extension text are skipped, as are those CreateObjectByStr
                // cannot turn into an object, and only matching TakeClassId values are kept.
                if (string.IsNullOrEmpty(item.TransDocumentInfo.Extension)) continue;
                    var viewModel = FileExtensionInfo.CreateObjectByStr(item.TransDocumentInfo.Extension);
                if (viewModel == null) continue;
                if (viewModel.TakeClassId.Equals(LiveGlobalInfoProvider.TakeClassLogId, StringComparison.OrdinalIgnoreCase))
                {
                    _documentList.Add(item);
                }
            }
        }

        /// <summary>
        /// 创建FileUploadViewModel
        /// </summary>
        /// <returns></returns>
        private List<FileUploadWithTranscodingViewModel> CreateFileUploadPanelViewModel()
        {
            var models = new List<FileUploadWithTranscodingViewModel>();
            foreach (var item in _documentList)
            {
                var state = GetFileState(item);
                var viewModel = new FileUploadWithTranscodingViewModel(_classId, state,
                    item.LoaclFileInfo, item.TransDocumentInfo);
                // Same three handlers as in FileUploadAction, so existing and newly picked items
                // report through identical messages.
                viewModel.OnUploadCompleteEvent += FileUploadWithTranscodingViewModelOnOnUploadCompleteEvent;
                viewModel.OnCanceledUploadEvent += FileUploadWithTranscodingViewModelOnOnCanceledUploadEvent;
                viewModel.OnTransCodingCompletedEvent+= FileUploadWithTranscodingViewModelOnOnTransCodingCompletedEvent;
                models.Add(viewModel);
            }
            return models;
        }
        
        private LiveRoomFilePanelState GetFileState(DocumentInfo docInfo)
        {
            // Order matters: a downloaded document is Finish even if its transcoding state is
            // Fail. Otherwise Fail means WaitForReUpload and anything else means WaitForDownload.
            if (docInfo.IsDownLoad)
            {
                return LiveRoomFilePanelState.Finish;
            }
            if (docInfo.TransDocumentInfo.TransitionState == NIMDocTranscodingState.Fail)
            {
                return LiveRoomFilePanelState.WaitForReUpload;
            }
            return LiveRoomFilePanelState.WaitForDownload;
        }

        #endregion

        #region 文件上传
        /// <summary>
        /// 上传文件操作
        /// </summary>
        private async void FileUploadAction()
        {
            var openFileDialog = new OpenFileDialog();
            var showDialog = openFileDialog.ShowDialog();
            // ShowDialog returns null or false when the dialog is closed without a choice, and
            // then nothing changes.
            if (showDialog != null && showDialog.Value)
            {
                // Clears any error prompt left by a previous attempt.
                SetNormalPrompt();
                var filePath = openFileDialog.FileName;
                var fileName = Path.GetFileName(filePath);
                var viewModel = new FileUploadWithTranscodingViewModel(_classId, LiveRoomFilePanelState.WaitForUpload)
                {
                    FileName = fileName
                };
                viewModel.OnUploadCompleteEvent += FileUploadWithTranscodingViewModelOnOnUploadCompleteEvent;
                viewModel.OnCanceledUploadEvent += FileUploadWithTranscodingViewModelOnOnCanceledUploadEvent;
                viewModel.OnTransCodingCompletedEvent += FileUploadWithTranscodingViewModelOnOnTransCodingCompletedEvent;

                // Example: "Notes.DOCX" gives ".DOCX", which matches ignoring case, while a file
                // with no extension gives an empty string and is not treated as Word.
                var fileExtension = Path.GetExtension(filePath);
                bool isWord= fileExtension.Equals(".doc", StringComparison.OrdinalIgnoreCase) ||
                                fileExtension.Equals(".docx", StringComparison.OrdinalIgnoreCase) ;
                if (isWord)
                {
                    FileOutput.WriteLog("为Word文档");
                    // Disabled before the ready message so a second upload cannot start while
                    // conversion runs. The method is async void, so the click handler returns at
                    // the await below.
                    IsButtonEnable = false;
                    Messenger.Default.Send(new MessengerTransmissionModel() { TransmissionData = viewModel }, ConfigurationHelper.LiveRoomWordToPdfReady);
                }

                var result= await viewModel.StartUpload(filePath);
                // The ready-complete message is sent for any result, errors included, pairing with
                // the ready message sent before the upload.
                if (isWord)
                {
                    IsButtonEnable = true;
                    isWord = false;
                    Messenger.Default.Send(new MessengerTransmissionModel() { TransmissionData = viewModel }, ConfigurationHelper.LiveRoomWordToPdfReadyComplete);
                }
                // Only FileStartUpload is announced, and results other than the two error codes
                // leave the normal prompt in place.
                if (result==FileUploadResponseCode.FileStartUpload)
                {
                    Messenger.Default.Send(new MessengerTransmissionModel() { TransmissionData = viewModel }, ConfigurationHelper.LiveRoomFileReadyToUpload);
                }else if(result==FileUploadResponseCode.TypeError)
                {
                    SetErrorPrompt("上传文件格式错误!");
                }else if(result==FileUploadResponseCode.WordToPdfError)
                {
                    SetErrorPrompt("Word文档转码失败，请确保该文档未被占用！");
                }
            }

        }
        /// <summary>
        /// 转码完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void  FileUploadWithTranscodingViewModelOnOnTransCodingCompletedEvent(object sender, EventArgs eventArgs)
        {
            // Only the item's Id is sent, so receivers match it against items they already hold.
            var senderViewModel = sender as FileUploadWithTranscodingViewModel;
            if (senderViewModel == null) return;
            Messenger.Default.Send(new MessengerTransmissionModel() { TransmissionData = senderViewModel.Id }, ConfigurationHelper.LiveRoomTranscodingComplete);
        }
        /// <summary>
        /// 文件上传取消通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void  FileUploadWithTranscodingViewModelOnOnCanceledUploadEvent(object sender, EventArgs eventArgs)
        {
            var senderViewModel = sender as FileUploadWithTranscodingViewModel;
            if (senderViewModel == null) return;
            Messenger.Default.Send(new MessengerTransmissionModel() { TransmissionData = senderViewModel.Id }, ConfigurationHelper.LiveRoomCancelFileUpload);

        }
        /// <summary>
        /// 文件上传结果通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="fileUploadResponseCode"></param>
        private void FileUploadWithTranscodingViewModelOnOnUploadCompleteEvent(object sender, FileUploadResponseCode fileUploadResponseCode)
        {
            var  fileViewModel = sender as FileUploadWithTranscodingViewModel;
            if (fileViewModel == null) return;
            // Failed or other results send nothing here.
            if (fileUploadResponseCode!=FileUploadResponseCode.FileUploadSuccess)
            {
                return;
            }
            // Invoke runs the send on the UI thread and blocks the raising thread until it
            // finishes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Messenger.Default.Send(new MessengerTransmissionModel { ShowMessage = $"文件“{fileViewModel.FileName}”上传完成,即将进行转码！" },
                    ConfigurationHelper.TokenWaterMarkTooltip);
            });
            
        }

        #endregion

        private void SetNormalPrompt()
        {
            PromptString = ("请上传 pdf/ppt/word 类型的文件");
            PromptColorHexString =("#9d9d9d");
        }

        private void SetErrorPrompt(string message)
        {
            PromptString = (message);
            // A colour name rather than the hex form used by SetNormalPrompt, so the bound colour
            // converter must accept both.
            PromptColorHexString = ("Red");
        }



        private void MessengerNotifyToUpdateUi(List<FileUploadWithTranscodingViewModel> viewModels)
        {
            // Sent on the UI thread under the LiveRoomDocumentInitComplete token, carrying the
            // whole list in one message.
            Application.Current.Dispatcher.Invoke(() => { Messenger.Default.Send(new MessengerTransmissionModel() { TransmissionData = viewModels }, ConfigurationHelper.LiveRoomDocumentInitComplete); });
        }



    }
}
