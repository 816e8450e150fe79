/*
 * Carries one courseware file through upload, server transcoding and download, and exposes its
 * name, thumbnail, progress and prompt text for binding. StartUpload hands the file to
 * NimDocumentLibHelper with UploadResultHandler and ProgressResultHandler. A successful upload
 * stores the server resource id and starts a timer that moves a simulated transcoding bar.
 * TransCodingCallBack later speeds that timer up when the server reports completion. Completion
 * sets the thumbnail, raises OnTransCodingCompletedEvent and downloads the converted file. Every
 * state change goes out through the MVVM Light Messenger as this item's Id paired with the new
 * LiveRoomFilePanelState.
 */
#region using

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json.Linq;
using NIM.DocTransition;
using NIM.Nos;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;

#endregion

namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
    /// <summary>
    /// Each instance backs one file row, and the constructor's state argument decides whether it
    /// starts mid-upload or shows an existing document.
    /// </summary>
    public class FileUploadWithTranscodingViewModel : ViewModelBase
    {
        private LiveRoomFilePanelState _state;

        /// <summary>
        /// Setting an equal value does nothing. A new value is sent through the Messenger and
        /// RaisePropertyChanged is never called, so only Messenger listeners learn of it.
        /// </summary>
        public LiveRoomFilePanelState State
        {
            get { return _state; }
            set
            {
                if (_state == value)
                    return;
                _state = value;
                MessengerNotifyStateChanged(_state);
            }
        }

        private string _fileImage;

        public string FileImage
        {
            get { return _fileImage; }
            set
            {
                _fileImage = value;
                RaisePropertyChanged(() => FileImage);
            }
        }

        private string _shortFileName;
        public string ShortFileName
        {
            get { return _shortFileName; }
            set
            {
                _shortFileName = value;
                RaisePropertyChanged(() => ShortFileName);
            }
        }

        private string _fileName;

        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                // ShortFileName is derived here with the limits 40 and 38 and an ellipsis suffix,
                // so it is refreshed on every name change.
                ShortFileName = Utils.StringCutting(_fileName, 40, 38, "...");
                RaisePropertyChanged(() => FileName);
            }
        }

        private string _promptingInfo;

        public string PromptingInfo
        {
            get { return _promptingInfo; }
            set
            {
                _promptingInfo = value;
                RaisePropertyChanged(() => PromptingInfo);
            }
        }

        private string _promptingColor;

        public string PromptingColor
        {
            get { return _promptingColor; }
            set
            {
                _promptingColor = value;
                RaisePropertyChanged(() => PromptingColor);
            }
        }

        /// <summary>
        /// FileByteSize and FileUploadedByteSize act as the maximum and value of the progress bar.
        /// During upload they hold real bytes, while simulated transcoding runs they use a 0 to
        /// 1000 scale, and before the first sample the bar is 0 of 100.
        /// </summary>
        private long _fileByteSize;

        public long FileByteSize
        {
            get { return _fileByteSize; }
            set
            {
                _fileByteSize = value;
                RaisePropertyChanged(() => FileByteSize);
            }
        }

        private long _fileUploadedByteSize;

        public long FileUploadedByteSize
        {
            get { return _fileUploadedByteSize; }
            set
            {
                _fileUploadedByteSize = value;
                RaisePropertyChanged(() => FileUploadedByteSize);
            }
        }

        private string _uploadedPercentage;

        public string UploadedPercentage
        {
            get { return _uploadedPercentage; }
            set
            {
                _uploadedPercentage = value;
                RaisePropertyChanged(() => UploadedPercentage);
            }
        }

        private string _upLoadSpeed;

        public string UpLoadSpeed
        {
            get { return _upLoadSpeed; }
            set
            {
                _upLoadSpeed = value;
                RaisePropertyChanged(() => UpLoadSpeed);
            }
        }

        private bool _isDownLoadEnable;

        public bool IsDownLoadEnable
        {
            get { return _isDownLoadEnable; }
            set
            {
                _isDownLoadEnable = value;
                RaisePropertyChanged(() => IsDownLoadEnable);
            }
        }

        public string _uploadTime;

        public string UploadTime
        {
            get { return _uploadTime; }
            set
            {
                _uploadTime = value;
                RaisePropertyChanged(() => UploadTime);
            }
        }

        private string _errorInfo;

        public string ErrorInfo
        {
            get { return _errorInfo; }
            set
            {
                _errorInfo = value;
                RaisePropertyChanged(() => ErrorInfo);
            }
        }

        /// <summary>
        /// The id is "key_" plus a new GUID in N format, and listeners use it to match state
        /// messages to this row.
        /// </summary>
        public string Id { get; private set; }

        private readonly string _classId;
        public event EventHandler<FileUploadResponseCode> OnUploadCompleteEvent;
        public event EventHandler OnCanceledUploadEvent;
        public event EventHandler OnTransCodingCompletedEvent;
        public ICommand CancelCommand { get; set; }
        public ICommand DownLoadCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand RetryCommand { get; set; }
        public ICommand UseCommand { get; set; }

        /// <summary>
        /// Each instance owns its own helper, and StartUpload registers the transcoding callback on
        /// it.
        /// </summary>
        private readonly NimDocumentLibHelper _documentHelper = new NimDocumentLibHelper();

        /// <summary>
        /// This holds the time of the previous accepted progress sample. Together with
        /// _lastUploadByteSize it bounds the window used for the speed figure.
        /// </summary>
        private DateTime _startUploadDateITime;
        private long _lastUploadByteSize;
        /// <summary>
        /// The task id stays fixed for the instance's lifetime, so CancelAction stops the same
        /// upload that StartUpload or a retry began.
        /// </summary>
        private readonly string _taskId = Guid.NewGuid().ToString("N");
        private string _fileId;
        /// <summary>
        /// This is false while the simulated bar crawls. SpeedUp sets it once the server reports
        /// completion, which switches ticks to larger steps and lets the tick raise the completion
        /// event at 100%.
        /// </summary>
        private bool _isNeedToRaiseTransCodingEvent;
        /// <summary>
        /// DispatcherTimer ticks run on the UI thread, so the tick handler can set bound properties
        /// directly.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private DocTransInfo _transcodingParam;
        private bool _isDownLoad;
        private FileSaveInfo _fileSaveInfo;
        private string _localFilePath;

        /// <summary>
        /// Only Uploading, Uploaded, DownLoaded and Error are accepted, and any other state throws
        /// ArgumentOutOfRangeException. The Uploaded, DownLoaded and Error paths read docTransInfo,
        /// and DownLoaded also reads fileSaveInfo.
        /// </summary>
        public FileUploadWithTranscodingViewModel(string classId, LiveRoomFilePanelState state, FileSaveInfo fileSaveInfo = null, DocTransInfo docTransInfo = null)
        {
            _classId = classId;
            Id = string.Format("key_{0:N}", Guid.NewGuid());
            IsDownLoadEnable = true;
            _fileSaveInfo = fileSaveInfo;
            _transcodingParam = docTransInfo;
            CancelCommand = new RelayCommand(CancelAction);
            DownLoadCommand = new RelayCommand(DownLoadAction);
            DeleteCommand = new RelayCommand(DeleteAction);
            RetryCommand = new RelayCommand(RetryAction);
            UseCommand = new RelayCommand(UseAction);
            _timer.Tick += (sender, args) => TimerOnTick();
            switch (state)
            {
                case LiveRoomFilePanelState.Uploading:
                    UploadingState();
                    break;
                case LiveRoomFilePanelState.Uploaded:
                    UploadedState();
                    break;
                case LiveRoomFilePanelState.DownLoaded:
                    DownLoadedState();
                    break;
                case LiveRoomFilePanelState.Error:
                    ErrorState();
                    break;
                default:
                    throw new ArgumentOutOfRangeException("state", state, null);
            }
        }

        /// <summary>
        /// This sends whatever file info was passed in or last downloaded, on the LiveRoomUseImage
        /// token.
        /// </summary>
        private void UseAction()
        {
            Messenger.Default.Send(new MessengerTransmissionModel()
            {
                TransmissionData = _fileSaveInfo
            }, ConfigurationHelper.LiveRoomUseImage);
        }

        /// <summary>
        /// A retry re-uploads the path kept by ErrorState or the earlier StartUpload, under the
        /// same task id.
        /// </summary>
        private async void RetryAction()
        {
            UploadingState();
            MessengerNotifyStateChanged(LiveRoomFilePanelState.Uploading);
            await StartUpload(_localFilePath);
        }

        /// <summary>
        /// Resets the bar to 0 of 100 and the speed text, so the row looks fresh until the first
        /// real progress sample replaces the maximum with the file size.
        /// </summary>
        private void UploadingState()
        {
            FileImage = "../../../Images/live/liveupload.png";
            State = LiveRoomFilePanelState.Uploading;
            FileUploadedByteSize = 0;
            FileByteSize = 100;
            UpLoadSpeed = "0 KB/s";
            SetNormalPrompt("上传中...");
            UploadedPercentage = "0%";
        }

        /// <summary>
        /// This path is for a file already transcoded on the server. The thumbnail is the page-1
        /// picture URL at General quality, built from the prefix and image type.
        /// </summary>
        private void UploadedState()
        {
            State = LiveRoomFilePanelState.Uploaded;
            _fileId = _transcodingParam.ID;
            FileName = _transcodingParam.Name;
            var url = _documentHelper.GetPictureUrl(_transcodingParam.UrlPrefix, _transcodingParam.DestImageType,
                NIMDocTranscodingQuality.General, 1);
            FileImage = url;
        }

        /// <summary>
        /// The cover image path comes from the local save info, and an empty string is used when no
        /// cover exists.
        /// </summary>
        private void DownLoadedState()
        {
            State = LiveRoomFilePanelState.DownLoaded;
            _fileId = _fileSaveInfo.Id;
            FileName = _transcodingParam.Name;
            var info = _fileSaveInfo.GetCoverImage();
            FileImage = info == null ? "" : info.Path;
        }

        /// <summary>
        /// The local path is recovered from the extension string so that RetryAction has something
        /// to upload.
        /// </summary>
        private void ErrorState()
        {
            var extensionInfo = FileExtensionInfo.CreateObjectByStr(_transcodingParam.Extension);
            _localFilePath = extensionInfo.LocalFilePath;
            State = LiveRoomFilePanelState.Error;
        }

        /// <summary>
        /// The server file is deleted, and the simulated timer stopped, only once a resource id
        /// exists, meaning the upload already finished. The canceled event is always raised so the
        /// owner can drop the row.
        /// </summary>
        private void CancelAction()
        {
            _documentHelper.StopFileUpload(_taskId);
            if (!string.IsNullOrEmpty(_fileId))
            {
                _documentHelper.DeleteFile(_fileId, CancelDeleteFileCallBack);
                if (_timer.IsEnabled)
                {
                    _timer.Stop();
                }
            }
            RaiseOnCanceledUploadEvent();
        }

        /// <summary>
        /// The result of the delete made during cancel is ignored.
        /// </summary>
        private void CancelDeleteFileCallBack(int code, DocTransInfo info)
        {
        }

        /// <summary>
        /// The download button stays disabled while awaiting. Afterwards the matching entry in
        /// LiveGlobalInfoProvider.DocumentList is found by ID and marked as downloaded. If no entry
        /// matches, only this row changes before DownLoaded is broadcast.
        /// </summary>
        private async void DownLoadAction()
        {
            IsDownLoadEnable = false;
            _fileSaveInfo = await _documentHelper.DownLoadFileAsync(_transcodingParam);
            _isDownLoad = true;
            IsDownLoadEnable = true;
            var document =
                LiveGlobalInfoProvider.DocumentList.FirstOrDefault(s => s.TransDocumentInfo.ID.Equals(_transcodingParam.ID));
            if (document != null)
            {
                document.IsDownLoad = true;
                document.LoaclFileInfo = _fileSaveInfo;
            }
            MessengerNotifyStateChanged(LiveRoomFilePanelState.DownLoaded);
        }

        /// <summary>
        /// The server copy is deleted only when a resource id exists. The local copy is removed in
        /// the callback, and only if the server answered 200 and this instance did the download.
        /// </summary>
        private void DeleteAction()
        {
            if (!string.IsNullOrEmpty(_fileId))
            {
                _documentHelper.DeleteFile(_fileId, DeleteCommandCallBack);
            }
            _timer.Stop();
            RaiseOnCanceledUploadEvent();
        }

        /// <summary>
        /// The local file is removed only after the server-side delete succeeded.
        /// </summary>
        private async void DeleteCommandCallBack(int code, DocTransInfo info)
        {
            if (code == 200 && _isDownLoad)
            {
                await _documentHelper.DeleteLocalFile(_fileId);
            }
        }

        /// <summary>
        /// Stores the path for retries and resets the speed clock. It registers TransCodingCallBack
        /// on the helper so later transcoding notices reach this row, then passes the class, lesson
        /// log and course index from LiveGlobalInfoProvider with both handlers.
        /// </summary>
        public async Task<FileUploadResponseCode> StartUpload(string completePath)
        {
            _localFilePath = completePath;
            _startUploadDateITime = DateTime.Now;
            _lastUploadByteSize = 0;
            _documentHelper.RegiterTransCodingCallBack(TransCodingCallBack);
            return await _documentHelper.UploadFile(completePath, _taskId, LiveGlobalInfoProvider.ClassId,
                LiveGlobalInfoProvider.TakeClassLogId, LiveGlobalInfoProvider.CourseIndex, UploadResultHandler, ProgressResultHandler);
        }

        /// <summary>
        /// Samples arriving less than a second after the previous accepted one are dropped. Speed
        /// is the bytes since the last sample divided by the elapsed seconds. For example,
        /// 2,000,000 then 3,048,576 bytes two seconds apart gives 524,288 bytes per second, which
        /// Utils.SizeSuffix turns into a value and unit. The percentage for 3,048,576 of 6,097,152
        /// shows "50.0%".
        /// </summary>
        private void ProgressResultHandler(long uploadedSize, long fileSize, string jsonExtension, IntPtr userData)
        {
            var dateNow = DateTime.Now;
            if ((dateNow - _startUploadDateITime).TotalSeconds < 1) return;
            UploadedPercentage = (Convert.ToDouble(uploadedSize) / fileSize * 100).ToString("0.0") + "%";
            FileByteSize = fileSize;
            FileUploadedByteSize = uploadedSize;
            var speed = Utils.SizeSuffix(Convert.ToInt64((uploadedSize - _lastUploadByteSize) / (dateNow - _startUploadDateITime).TotalSeconds));
            UpLoadSpeed = speed.Item1.ToString("0.0") + speed.Item2 + "/s";
            _lastUploadByteSize = uploadedSize;
            _startUploadDateITime = dateNow;
        }

        /// <summary>
        /// On code 200, res_id is read from the JSON extension as the file id. The bar is switched
        /// to a 0 of 1000 scale, TransCoding is broadcast and the simulated progress starts. Any
        /// other code takes the error prompt path, which broadcasts Error. Both paths raise
        /// OnUploadCompleteEvent with the mapped code.
        /// </summary>
        private void UploadResultHandler(int rescode, string url, string jsonExtension, IntPtr userData)
        {
            FileUploadResponseCode resultCode;
            if (rescode == 200)
            {
                var jsonObject = JObject.Parse(jsonExtension);
                _fileId = jsonObject["res_id"].ToString();
                SetNormalPrompt("转码中...");
                UpLoadSpeed = "上传完成";
                FileByteSize = 1000;
                FileUploadedByteSize = 0;
                UploadedPercentage = "0%";
                resultCode = FileUploadResponseCode.FileUploadSuccess;
                MessengerNotifyStateChanged(LiveRoomFilePanelState.TransCoding);
                FakeTransCodingProgress();
            }
            else
            {
                SetErrorPrompt("上传失败！");
                resultCode = FileUploadResponseCode.FileUploadFailed;
            }
            RaiseOnUploadCompleteEvent(resultCode);
        }

        /// <summary>
        /// Non-200 notices and those of other files are ignored. The received info replaces _transcodingParam, so the
        /// thumbnail and download use server values. On Completed, a running timer is sped up to
        /// finish the bar. A stopped timer means the bar was already parked at 99% or never
        /// started, so 100% is shown and completion raised at once. Each completion also adds a
        /// DocumentInfo to the global list.
        /// </summary>
        private void TransCodingCallBack(int code, DocTransInfo info)
        {
            {
                if (code != 200 || info.ID != _fileId) return;
                _transcodingParam = info;
                switch (info.TransitionState)
                {
                    case NIMDocTranscodingState.Waiting:
                        break;
                    case NIMDocTranscodingState.Processing:
                        break;
                    case NIMDocTranscodingState.Renewal:
                        break;
                    case NIMDocTranscodingState.Completed:
                        if (_timer.IsEnabled)
                        {
                            SpeedUp();
                        }
                        else
                        {
                            UploadedPercentage = "100%";
                            RaiseOnTransCodingCompletedEvent();
                        }
                        var infoEx = FileExtensionInfo.CreateObjectByStr(info.Extension);
                        UploadTime = Utils.GetCloseTodayDate(infoEx.UploadTime);
                        var model = new DocumentInfo()
                        {
                            IsDownLoad = false,
                            LoaclFileInfo = null,
                            TransDocumentInfo = info
                        };
                        LiveGlobalInfoProvider.DocumentList.Add(model);
                        break;
                    case NIMDocTranscodingState.Failed:
                        _timer.Stop();
                        SetErrorPrompt("转码失败！");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Restarts the timer at 100 ms with the flag set, so steps come from GetRandom(15, 20).
        /// From 600 of 1000, about 17 per tick needs roughly 24 ticks, close to 2.4 seconds.
        /// </summary>
        private void SpeedUp()
        {
            _isNeedToRaiseTransCodingEvent = true;
            _timer.Stop();
            _timer.Interval = TimeSpan.FromMilliseconds(100);
            _timer.Start();
        }

        /// <summary>
        /// Ticks once a second while waiting for the server to report completion.
        /// </summary>
        private void FakeTransCodingProgress()
        {
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Start();
        }

        /// <summary>
        /// The step is clamped so the value never passes FileByteSize. In the slow phase the timer
        /// stops at 99%: from 985 a step of 8 reaches 993, which is at least 990, so it stops
        /// showing "99.3%" and never claims completion ahead of the server. In the fast phase it
        /// runs to 100% and then raises completion.
        /// </summary>
        private void TimerOnTick()
        {
            var i = _isNeedToRaiseTransCodingEvent ? Utils.GetRandom(15, 20) : Utils.GetRandom(1, 10);
            if (FileUploadedByteSize + i > FileByteSize)
            {
                FileUploadedByteSize = FileByteSize;
            }
            else
            {
                FileUploadedByteSize += i;
            }
            UploadedPercentage = (Convert.ToDouble(FileUploadedByteSize) / FileByteSize * 100).ToString("0.0") + "%";
            if (FileUploadedByteSize >= FileByteSize * 0.99 && !_isNeedToRaiseTransCodingEvent)
                _timer.Stop();
            if (FileUploadedByteSize >= FileByteSize && _isNeedToRaiseTransCodingEvent)
            {
                RaiseOnTransCodingCompletedEvent();
                _timer.Stop();
            }
        }

        private void SetNormalPrompt(string message)
        {
            PromptingInfo = message;
            PromptingColor = "#8b8b90";
        }

        /// <summary>
        /// Sets ErrorInfo and broadcasts Error without changing the State property.
        /// </summary>
        private void SetErrorPrompt(string message)
        {
            ErrorInfo = message;
            MessengerNotifyStateChanged(LiveRoomFilePanelState.Error);
        }

        protected virtual void RaiseOnUploadCompleteEvent(FileUploadResponseCode e)
        {
            var handler = OnUploadCompleteEvent;
            handler?.Invoke(this, e);
        }

        protected virtual void RaiseOnCanceledUploadEvent()
        {
            EventHandler handler = OnCanceledUploadEvent;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets the page-1 thumbnail, notifies subscribers and starts DownLoadAction without
        /// awaiting it. Complete is therefore broadcast before DownLoaded.
        /// </summary>
        protected virtual void RaiseOnTransCodingCompletedEvent()
        {
            var url = _documentHelper.GetPictureUrl(_transcodingParam.UrlPrefix, _transcodingParam.DestImageType,
                NIMDocTranscodingQuality.General, 1);
            FileImage = url;
            EventHandler handler = OnTransCodingCompletedEvent;
            handler?.Invoke(this, EventArgs.Empty);
            DownLoadAction();
            MessengerNotifyStateChanged(LiveRoomFilePanelState.Complete);
        }

        /// <summary>
        /// The payload is a tuple of this row's Id and the new state, sent on the
        /// LiveRoomFileUploadStateChanged token.
        /// </summary>
        private void MessengerNotifyStateChanged(LiveRoomFilePanelState state)
        {
            Messenger.Default.Send(new MessengerTransmissionModel()
            {
                TransmissionData = new Tuple<string, LiveRoomFilePanelState>(Id, state)
            }, ConfigurationHelper.LiveRoomFileUploadStateChanged);
        }
    }
}
