/*
 * Lets the user pick a local file and uploads it to OSS storage for one course, showing the name,
 * percentage, byte counts and speed as it goes. UploadCommand opens the dialog and runs
 * UploadAction, which awaits AliOssHelper.UploadFileAsync with ProgressCallBack and the shared
 * cancellation source. On success the previously uploaded server file is deleted and
 * OnUploadCompleted carries the new address. CancelCommand does two jobs, chosen by the
 * _isStartUpload and _isUploadCompleted flags: it cancels a running upload, or it deletes the
 * finished server file and resets the panel. InitData restores the idle display and flags after a
 * cancel, a delete or ReInit.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.ViewModel.UserControl
{
    /// <summary>
    /// 上传进度条ViewModel
    /// </summary>
    public class FileUploadingPanelViewModel : ViewModelBase
    {
        /// <summary>
        /// 文件短名称
        /// </summary>
        private string _shortFileName;
        /// <summary>
        /// 文件长名称
        /// </summary>
        private string _fileName;
        /// <summary>
        /// 文件总大小
        /// </summary>
        private long _fileByteSize;
        /// <summary>
        /// 已上传文件大小
        /// </summary>
        private long _fileDownLoadedByteSize;
        /// <summary>
        /// 上传进度百分比
        /// </summary>
        private string _downLoadPercentage;
        /// <summary>
        /// 上传速度
        /// </summary>
        private string _upLoadSpeed;
        /// <summary>
        /// 按钮名称  
        /// </summary>
        private string _buttonName;
        /// <summary>
        /// 是否允许选择文件
        /// </summary>
        private bool _isUploadButtonEnable;

        /// <summary>
        /// 短文件名称
        /// </summary>
        public string ShortFileName
        {
            get { return _shortFileName; }
            set
            {
                _shortFileName = value;
                RaisePropertyChanged(() => ShortFileName);
            }
        }

        /// <summary>
        /// 长文件名称
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                RaisePropertyChanged(() => FileName);
            }
        }

        /// <summary>
        /// 文件总大小
        /// </summary>
        public long FileByteSize
        {
            get { return _fileByteSize; }
            set
            {
                _fileByteSize = value;
                RaisePropertyChanged(() => FileByteSize);
            }
        }

        /// <summary>
        /// 已上传文件大小
        /// </summary>
        public long FileDownLoadedByteSize
        {
            get { return _fileDownLoadedByteSize; }
            set
            {
                _fileDownLoadedByteSize = value;
                RaisePropertyChanged(() => FileDownLoadedByteSize);
            }
        }

        /// <summary>
        /// 上传百分比
        /// </summary>
        public string DownLoadPercentage
        {
            get { return _downLoadPercentage; }
            set
            {
                _downLoadPercentage = value;
                RaisePropertyChanged(() => DownLoadPercentage);
            }
        }

        /// <summary>
        /// 速度
        /// </summary>
        public string UpLoadSpeed
        {
            get { return _upLoadSpeed; }
            set
            {
                _upLoadSpeed = value;
                RaisePropertyChanged(() => UpLoadSpeed);
            }
        }

        /// <summary>
        /// 按钮名称
        /// </summary>
        public string ButtonName
        {
            get { return _buttonName; }
            set
            {
                _buttonName = value;
                RaisePropertyChanged(() => ButtonName);
            }
        }

        /// <summary>
        /// 是否允许上传
        /// </summary>
        public bool IsUploadButtonEnable
        {
            get { return _isUploadButtonEnable; }
            set
            {
                _isUploadButtonEnable = value;
                RaisePropertyChanged(() => IsUploadButtonEnable);
            }
        }
        /// <summary>
        /// 文件上传
        /// </summary>
        public ICommand UploadCommand { get; set; }

        /// <summary>
        /// 取消文件上传
        /// </summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// 文件上传完成
        /// </summary>
        public event EventHandler<string> OnUploadCompleted;

        /// <summary>
        /// 文件上传开始
        /// </summary>
        public event EventHandler OnUploadStarted;

        /// <summary>
        /// 文件取消
        /// </summary>
        public event EventHandler OnUploadCanceld;

        /// <summary>
        /// 文件删除
        /// </summary>
        public event EventHandler<string> OnFileDelete;

        /// <summary>
        /// 取消文件上传的Token
        /// </summary>
        private System.Threading.CancellationTokenSource _cancellationTokenSource =
            new System.Threading.CancellationTokenSource();
        /// <summary>
        /// oss文件Helper
        /// </summary>
        private AliOssHelper _ossHelper;
        /// <summary>
        /// 课程Id
        /// </summary>
        private readonly string _courseId;
        /// <summary>
        /// oss服务器文件地址
        /// </summary>
        private string _serverFilePath = "";
        /// <summary>
        /// 课程是否上传完成
        /// </summary>
        private bool _isUploadCompleted;
        /// <summary>
        /// 课程是否开始上传，防止取消操作中间操作
        /// </summary>
        private bool _isStartUpload;
        /// <summary>
        ///  上次计算的时间
        /// </summary>
        private DateTime _startDateITime;
        /// <summary>
        /// 上次计算上传进度的大小
        /// </summary>
        private long _lastDownLoadByteSize;

        /// <summary>
        /// 初始化FileUploadingPanelViewModel
        /// </summary>
        /// <param name="buttonName">按钮名称</param>
        /// <param name="courseId">课程Id</param>
        public FileUploadingPanelViewModel(string buttonName, string courseId)
        {
            // ButtonName is set before InitData because the idle ShortFileName text is built from
            // it.
            ButtonName = buttonName;
            _courseId = courseId;
            InitData();
            //设置Command
            UploadCommand = new RelayCommand(async () => await UploadAction());
            CancelCommand = new RelayCommand(CancelUploadAction);
        }

        /// <summary>
        ///  初始化数据
        /// </summary>
        private void InitData()
        {
            ShortFileName = $"请上传{ButtonName}";
            // A total of 100 with 0 transferred keeps the ratio of the two size properties at zero
            // until ProgressCallBack supplies real byte counts.
            FileByteSize = 100L;
            FileDownLoadedByteSize = 0;
            FileName = "";
            DownLoadPercentage = "未上传";
            UpLoadSpeed = "未上传";
            _lastDownLoadByteSize = 0;
            IsUploadButtonEnable = true;
            // With both flags false, CancelCommand will not try to cancel; it can only delete, and
            // only if a server path is held.
            _isStartUpload = false;
            _isUploadCompleted = false;
        }

        /// <summary>
        /// 重新初始化
        /// </summary>
        public void ReInit()
        {
            _serverFilePath = "";
            InitData();
        }

        /// <summary>
        ///  上传的action
        /// </summary>
        private async System.Threading.Tasks.Task UploadAction()
        {
            //打开文件选择
            var dig = new OpenFileDialog();
            // ShowDialog returns a nullable bool, so a closed or cancelled dialog returns here
            // before any state changes.
            if (dig.ShowDialog() != true) return;
            var completePath = dig.FileName;
            FileName = System.IO.Path.GetFileName(completePath);
            // Names over 8 characters go through Utils.StringCutting with 8, 8 and an ellipsis for
            // display; shorter names are shown whole, and FileName always keeps the full name.
            if (FileName != null && FileName.Length > 8)
                ShortFileName = Utils.StringCutting(FileName, 8, 8, "...");
            else
                ShortFileName = FileName;

            DownLoadPercentage = "准备中";
            try
            {
                // Cleared before the upload so that a cancel click during it takes the cancel
                // branch rather than the delete branch.
                _isUploadCompleted = false;
                _ossHelper = await AliOssHelper.CreateAliOssHelperSingleton();
                // Baseline for ProgressCallBack: the first display update comes at least one
                // second after this point, and the first speed is measured from here.
                _startDateITime = DateTime.Now;
                _lastDownLoadByteSize = 0;
                // Sets _isStartUpload, which from this point lets CancelCommand cancel the upload.
                OnOnUploadStarted();
                IsUploadButtonEnable = false; //上传创建文件夹的时候要禁止上传本地文件，否则可能会导致oss文件删除
                // The previous server path is kept so the old file is removed only after the new
                // upload returns a path; if this upload throws or returns an empty path, the old
                // file is not deleted here.
                var lastServerFilePath = _serverFilePath;
                // A non-empty returned path replaces _serverFilePath; the helper receives the user id, the
                // local path, the course id, the progress callback and the current cancellation
                // source.
                var serverFilePath = await _ossHelper.UploadFileAsync(UserInfoProviderBase.CurrentUser.UserBaseInfo.id, completePath,_courseId,
                    ProgressCallBack, _cancellationTokenSource);
                if (!string.IsNullOrEmpty(serverFilePath))
                {
                    if (!string.IsNullOrEmpty(lastServerFilePath))
                        _ossHelper.DeleteFile(lastServerFilePath);
                    _serverFilePath = serverFilePath;
                    lastServerFilePath = _serverFilePath;
                    _isUploadCompleted = true;
                    // The event text joins ButtonName, an underscore and the file URL: for
                    // ButtonName "X" and server path "a/b.pdf" it is "X_" + RequestBaseUrl +
                    // "/files/a/b.pdf".
                    OnOnUploadCompleted($"{ButtonName}_{ConfigurationHelper.RequestBaseUrl }/files/" + _serverFilePath);
                }
            }
            catch (Exception ee)
            {
                // Exceptions are not rethrown; their message goes to whatever receives messages on
                // the TokenExceptionHandler token.
                Messenger.Default.Send(ee.Message, ConfigurationHelper.TokenExceptionHandler);
            }
            finally
            {
                // Runs after success, failure or exception alike, so the file picker is usable
                // again once the await ends.
                IsUploadButtonEnable = true;
            }
        }

        /// <summary>
        /// 文件上传进度
        /// </summary>
        /// <param name="o">事件源</param>
        /// <param name="streamTransferProgressArgs">上传进度参数</param>
        private void ProgressCallBack(object o, Aliyun.OSS.StreamTransferProgressArgs streamTransferProgressArgs)
        {
            var nowTime = DateTime.Now;
            // Updates that arrive less than one second after the last one are dropped, which
            // limits property changes and gives the speed a time span of at least one second.
            if ((nowTime - _startDateITime).TotalSeconds < 1) return;
            DownLoadPercentage = streamTransferProgressArgs.PercentDone + "%";
            FileByteSize = streamTransferProgressArgs.TotalBytes;
            FileDownLoadedByteSize = streamTransferProgressArgs.TransferredBytes;
            // Speed is the bytes sent since the last update divided by the seconds elapsed:
            // 3,000,000 transferred, with 1,000,000 at the last update, over 2 s gives 1,000,000
            // per second. Utils.SizeSuffix turns that into a number (Item1) and a suffix (Item2),
            // shown as "number/suffix" with one decimal.
            var speedSize = Utils.SizeSuffix(Convert.ToInt64((streamTransferProgressArgs.TransferredBytes - _lastDownLoadByteSize) /
                                          (nowTime - _startDateITime).TotalSeconds));
            UpLoadSpeed = speedSize.Item1.ToString("0.0") + "/" + speedSize.Item2;
            // The new baseline of bytes and time makes the next speed cover only the following
            // interval.
            _lastDownLoadByteSize = streamTransferProgressArgs.TransferredBytes;
            _startDateITime = nowTime;
        }

        /// <summary>
        /// 取消上传的Action
        /// </summary>
        private void CancelUploadAction()
        {
            // A started, unfinished upload is cancelled. Otherwise, if a server path exists, that
            // file is deleted and the panel reset. With neither, the click does nothing.
            if (!_isUploadCompleted && _isStartUpload)
            {
                // A click on a source that is already cancelled returns without raising the cancel
                // event again.
                if (_cancellationTokenSource.IsCancellationRequested) return;
                DownLoadPercentage = "取消中";
                // Signals the token source that was handed to UploadFileAsync.
                _cancellationTokenSource.Cancel();
                OnOnUploadCanceld();
            }
            else if(!string.IsNullOrEmpty(_serverFilePath))
            {
                _ossHelper.DeleteFile(_serverFilePath);
                _serverFilePath = "";
                // The panel returns to its idle display, and OnFileDelete then carries ButtonName
                // to identify which panel's file was removed.
                InitData();
                OnOnFileDelete(ButtonName);
            }
        }

        /// <summary>
        /// 文件上传完成事件处理
        /// </summary>
        protected virtual void OnOnUploadCompleted(string e)
        {
            // Progress updates are throttled, so the last bytes may never have been reported; the
            // transferred size is forced to the total here.
            FileDownLoadedByteSize = FileByteSize;
            DownLoadPercentage = "已完成";
            UpLoadSpeed = "已完成";
            _lastDownLoadByteSize = 0;
            // With _isStartUpload false and _isUploadCompleted already set by UploadAction, the
            // next cancel click deletes the uploaded file instead of cancelling.
            _isStartUpload = false;
            OnUploadCompleted?.Invoke(this, e);
        }
        /// <summary>
        /// 文件上传开始事件处理
        /// </summary>
        protected virtual void OnOnUploadStarted()
        {
            _isStartUpload = true;
            OnUploadStarted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 文件上传取消事件处理
        /// </summary>
        protected virtual void OnOnUploadCanceld()
        {
            InitData();
            OnUploadCanceld?.Invoke(this, EventArgs.Empty);
            // A cancelled source stays cancelled, so a fresh one is made for the next upload;
            // InitData runs first, so listeners already see the idle state.
            _cancellationTokenSource = new System.Threading.CancellationTokenSource();
        }

        /// <summary>
        /// 文件删除事件
        /// </summary>
        protected virtual void OnOnFileDelete(string typeName)
        {
            OnFileDelete?.Invoke(this, typeName);
        }
    }
}
