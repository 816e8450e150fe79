/*
 * Drives a popup with two upload panels, keyed "作业" and "课件", and submits their finished uploads
 * to the course service. Each panel's events feed shared state: a locked in-flight counter goes up
 * when an upload starts and down when it completes or is cancelled, and a dictionary maps each
 * panel key to its uploaded server path. CommitCommand runs CommitAction, which checks the text,
 * the in-flight count and the dictionary before UploadHomeWorkOrCourseWare sends each present part
 * in turn. A part that succeeds resets its panel and leaves the dictionary, so a later commit
 * sends only what remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices.Course;
using MiroVan.Infrastructure.DI;
using MiroVan.Model;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.ViewModel.UserControl
{
    public class UploadPopupViewModel : ViewModelBase
    {

        private readonly ICourseService _courseService;

        /// <summary>
        /// InitUploadViewModel fills this with the "作业" panel at index 0 and the "课件" panel at
        /// index 1. The list itself raises no change notification; it is populated in the
        /// constructor.
        /// </summary>
        public List<FileUploadingPanelViewModel> FileUploadingPanelViewModels { get; set; }
        
        //已经上传到服务器的文件，以“作业”、“课件”为key
        private readonly Dictionary<string, string> _fileUplodaServerPathDic = new Dictionary<string,string>(2);   

        private string _commentContent;
        public string CommentContent
        {
            get
            {
                return _commentContent;
            }
            set
            {
                _commentContent = value;
                RaisePropertyChanged(() => CommentContent);
            }
        }

        private string _errorInfo;
        public string ErrorInfo
        {
            get
            {
                return _errorInfo;
            }
            set
            {
                _errorInfo = value;
                RaisePropertyChanged(() => ErrorInfo);
            }
        }

        private readonly string _courseId;
        private readonly string _takeClassLogId;

        //上传文件计数器，用于判断所有文件是否都上传完毕
        private readonly object _lock = new object(); 
        /// <summary>
        /// Counts uploads that have started but not yet completed or been cancelled. It is only
        /// read or changed under lock(_lock) through the three counting methods, and a commit is
        /// refused while it is above zero.
        /// </summary>
        private int _uploadingCount;
        private readonly int _courseIndex;

        public ICommand CommitCommand { get; set; }
        public UploadPopupViewModel(string courseId, string takeClassLogId, int courseIndex)
        {
            _courseService = IocManager.Current.ResolveOptional<ICourseService>("");
            _courseId = courseId;
            _takeClassLogId = takeClassLogId;
            _courseIndex = courseIndex;
            InitData();
        }

        private void InitData()
        {
            ErrorInfo =string.Empty;
            CommentContent = string.Empty;
            InitUploadViewModel();
            CommitCommand = new RelayCommand(async () => await CommitAction());
        }
        #region 计数

        private void AddUploadCount()
        {
            lock (_lock)
            {
                _uploadingCount++;
            }
        }

        private void SubtractUploadCount()
        {
            lock (_lock)
            {
                // A decrement with no matching start throws instead of letting the count go below
                // zero. A negative count would let a commit pass the in-flight check.
                if (_uploadingCount <= 0)
                {
                    throw new Exception("上传文件计数器为0，不能继续减少！");
                }
                _uploadingCount--;
            }
        }

        private int GetUploadCount()
        {
            lock (_lock)
            {
                return _uploadingCount;
            }
        }
        #endregion
        #region 初使化两个文件上传模块

        private void InitUploadViewModel()
        {
            FileUploadingPanelViewModels = new List<FileUploadingPanelViewModel>();
            for (int i = 0; i < 2; i++)
            {
                FileUploadingPanelViewModel fileUploadingPanelViewModel = i==0? new FileUploadingPanelViewModel("作业", _courseId):new FileUploadingPanelViewModel("课件", _courseId);

                fileUploadingPanelViewModel.OnUploadCompleted += (object sender, string s) =>
                {
                    // The payload is the panel key, an underscore, then the server path. Splitting
                    // into at most two parts keeps any underscores inside the path:
                    // "作业_files/a_b.doc" gives key "作业" and path "files/a_b.doc". Without an
                    // underscore the path becomes an empty string.
                    var array = s.Split(new[] {'_'}, 2);
                    var fileServerPath = string.Join("_", array.Skip(1));
                    // A repeat upload on the same panel overwrites the earlier path, so only the
                    // latest file is submitted.
                    if (_fileUplodaServerPathDic.ContainsKey(array[0]))
                    {
                        _fileUplodaServerPathDic[array[0]] = fileServerPath;
                    }
                    else
                    {
                        _fileUplodaServerPathDic.Add(array[0], fileServerPath);
                    }
                    SubtractUploadCount();
                };

                fileUploadingPanelViewModel.OnUploadStarted += (object sender, EventArgs args) =>
                {
                    AddUploadCount();
                };

                fileUploadingPanelViewModel.OnUploadCanceld += (object sender, EventArgs args) =>
                {
                    // Balances the increment made when this upload started, then shows a tooltip
                    // through the Messenger token.
                    SubtractUploadCount();
                    Messenger.Default.Send(new MessengerTransmissionModel
                    {
                        ShowMessage = "已取消，并删除了该文件!",
                    },ConfigurationHelper.TokenWaterMarkTooltip);
                };

                fileUploadingPanelViewModel.OnFileDelete += (object sender, string s) =>
                {
                    if (_fileUplodaServerPathDic.ContainsKey(s))
                    {
                        _fileUplodaServerPathDic.Remove(s);
                    }
                    Messenger.Default.Send(new MessengerTransmissionModel
                    {
                        ShowMessage = "已删除!",
                    }, ConfigurationHelper.TokenWaterMarkTooltip);
                };

                FileUploadingPanelViewModels.Add(fileUploadingPanelViewModel);
            }
        }

        #region 提交作业

        /// <summary>
        /// Each check stops at the first failure and leaves its message in ErrorInfo. The checks
        /// are, in order: empty text while a "作业" file is present, any upload still in flight, then
        /// nothing uploaded at all. A "课件" file on its own may be submitted without text.
        /// </summary>
        private async Task CommitAction()
        {
            ErrorInfo = string.Empty;
            if (string.IsNullOrEmpty(CommentContent.Trim()) && _fileUplodaServerPathDic.ContainsKey("作业"))
            {
                ErrorInfo = "文字内容不能为空！";
                return;
            }

            if (GetUploadCount() > 0)
            {
                ErrorInfo = "仍有未上传完成的文件，不能提交！";
                return;
            }

            if (_fileUplodaServerPathDic.Count <= 0)
            {
                ErrorInfo = "未上传作业或课件，不能提交！";
                return;
            }

            await UploadHomeWorkOrCourseWare();
        }

        private async Task UploadHomeWorkOrCourseWare()
        {
            // Both flags start true, so an absent part counts as successful. Each flag is set
            // false just before its call and back to true only in the success callback. Example:
            // with only "课件" present and accepted, both stay true and the success tooltip appears.
            bool isHomeWorkSuccess = true;
            bool isCourseWareSuccess = true;
            //上传作业
            if (_fileUplodaServerPathDic.ContainsKey("作业"))
            {
                var fileName = Utils.GetFileName(_fileUplodaServerPathDic["作业"], "_");
                isHomeWorkSuccess = false;
                // The second delegate receives the service result. On success it clears the
                // comment text, resets the "作业" panel and removes its key so the part is not sent
                // again. The "课件" part below still runs when this one fails.
                await CommandWrapper.Wrapper(
                    async () =>
                        (await _courseService.UploadHomeWork(_courseId, _takeClassLogId, fileName, CommentContent,
                            _fileUplodaServerPathDic["作业"],_courseIndex)),
                    model =>
                    {
                        if (model.Success)
                        {
                            isHomeWorkSuccess = true;
                            CommentContent = string.Empty;
                            var viewModel =
                                FileUploadingPanelViewModels.FirstOrDefault(s => s.ButtonName.Equals("作业"));
                            viewModel?.ReInit();
                            _fileUplodaServerPathDic.Remove("作业");
                        }
                        else
                        {
                            ErrorInfo = "上传失败，请重试！";
                        }
                    });
            }

            //上传课件
            if (_fileUplodaServerPathDic.ContainsKey("课件"))
            {
                var fileName = Utils.GetFileName(_fileUplodaServerPathDic["课件"], "_");
                isCourseWareSuccess = false;
                // Same pattern as the "作业" part but without comment text. It runs only after the
                // "作业" call has been awaited.
                await CommandWrapper.Wrapper(
                    async () =>
                        (await _courseService.UploadCourseWare(_courseId, _takeClassLogId, fileName,
                            _fileUplodaServerPathDic["课件"],_courseIndex)),
                    model =>
                    {
                        if (model.Success)
                        {
                            isCourseWareSuccess = true;
                            var viewModel =
                                FileUploadingPanelViewModels.FirstOrDefault(s => s.ButtonName.Equals("课件"));
                            viewModel?.ReInit();
                            _fileUplodaServerPathDic.Remove("课件");
                        }
                        else
                        {
                            ErrorInfo = "上传失败，请重试！";
                        }
                    });
            }
            // The success tooltip appears only when every attempted part succeeded. After a
            // failure, ErrorInfo holds the retry message and the failed part's key stays for a
            // later commit.
            if (isCourseWareSuccess && isHomeWorkSuccess)
            {
                Messenger.Default.Send(new MessengerTransmissionModel
                {
                    ShowMessage = "上传成功!",
                }, ConfigurationHelper.TokenWaterMarkTooltip);
            }
        }

        #endregion
        #endregion
    }
}
