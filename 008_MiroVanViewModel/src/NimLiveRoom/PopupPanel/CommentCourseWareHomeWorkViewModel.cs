/*
 * Backs a popup with three independent submit flows: commenting on checked students, submitting
 * homework with a description, and submitting a batch of courseware. Two upload panels report
 * finished uploads through events, homework first and courseware second. Their server paths are
 * stored in a dictionary keyed by the text before the first underscore, and the commit methods
 * read the entries under those keys. A lock-guarded counter tracks uploads in progress. Classroom
 * documents become checkable items through GetAddedCourseWareChoosingViewModel, and the checked
 * ones join any uploaded file in a single JSON batch. Outcomes go to ErrorInfo or to a tooltip
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices.Comment;
using MiroVan.IServices.Course;
using MiroVan.Model;
using MiroVan.ViewModel.UserControl;
using MiroVan.Infrastructure.DI;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
    /// <summary>
    /// 评论、课件、作业弹窗使用
    /// </summary>
    public class CommentCourseWareHomeWorkViewModel : ViewModelBase
    {
        #region 属性

        public List<string> SelectedCommentUserId { get; set; }

        /// <summary>
        /// One entry per non-teacher user, filled by InitStudentInfo; CommentStudent sends the IDs
        /// of the entries that are checked.
        /// </summary>
        public List<LiveCommentUserPanelViewModel> CommentUserPanel { get; set; }

        /// <summary>
        /// Built once in InitUploadViewModel: index 0 is the homework panel and index 1 the
        /// courseware panel, and the commits find them again by ButtonName.
        /// </summary>
        public List<FileUploadingPanelViewModel> FileUploadingPanelViewModels { get; set; }

        private string _commentContent;

        public string CommentContent
        {
            get { return _commentContent; }
            set
            {
                _commentContent = value;
                RaisePropertyChanged(() => CommentContent);
            }
        }

        private string _homeworkDecribe;

        public string HomeWorkDecrbe
        {
            get { return _homeworkDecribe; }
            set
            {
                _homeworkDecribe = value;
                RaisePropertyChanged(() => HomeWorkDecrbe);
            }
        }

        /// <summary>
        /// Cleared at the start of each commit, then set to the first failed check or to the Reason
        /// of a failed service result.
        /// </summary>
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

        public ICommand CommentCommitCommand { get; set; }

        public ICommand HomeWorkCommitCommand { get; set; }

        public ICommand CourseWareCommitCommand { get; set; }

        #endregion

        #region 私有字段
        /// <summary>
        /// Read once when the instance is built, so a later change to LiveGlobalInfoProvider does
        /// not reach this popup.
        /// </summary>
        private readonly string _courseId = LiveGlobalInfoProvider.ClassId;
        private readonly string _takeClassLogId = LiveGlobalInfoProvider.TakeClassLogId;
        private readonly ICommentService _commentService = IocManager.Current.ResolveOptional<ICommentService>();
        private readonly ICourseService _courseService = IocManager.Current.ResolveOptional<ICourseService>();

        /// <summary>
        /// Maps an upload key to its server path, and the capacity of 2 matches the two panels.
        /// Holding a key is what lets the homework or courseware commit go ahead.
        /// </summary>
        private readonly Dictionary<string, string> _fileUplodaServerPathDic = new Dictionary<string, string>(2);
        /// <summary>
        /// Every document item created so far, kept to skip duplicates on later calls and to find
        /// the checked items on commit.
        /// </summary>
        private readonly List<CourseWareChoosingViewModel> _courseWareChoosingViewModels = new List<CourseWareChoosingViewModel>();
        private readonly object _lock = new object();
        /// <summary>
        /// Count of uploads started but not yet completed or canceled; every read and update goes
        /// through _lock so they stay atomic with respect to each other.
        /// </summary>
        private int _uploadingCount;
        #endregion

        #region 构造函数
        public CommentCourseWareHomeWorkViewModel()
        {
            InitData();
        }
        #endregion

        #region 方法

        /// <summary>
        /// Starting the texts as empty strings lets the commit checks call Trim without meeting
        /// null.
        /// </summary>
        private void InitData()
        {
            ErrorInfo = string.Empty;
            CommentContent = string.Empty;
            HomeWorkDecrbe = string.Empty;
            InitUploadViewModel();

            CommentCommitCommand = new RelayCommand(async () => await CommentCommitAction());

            HomeWorkCommitCommand = new RelayCommand(async () => await HomeWorkCommitAction());

            CourseWareCommitCommand = new RelayCommand(async () => await CourseWareCommitAction());
        }

        //初始化学生信息列表
        public void InitStudentInfo()
        {
            if (CommentUserPanel == null)
            {
                CommentUserPanel = new List<LiveCommentUserPanelViewModel>();
            }
            foreach (var userBriefInfo in LiveGlobalInfoProvider.UserBriefRecord.Values)
            {
                //暂时规避老师
                if (userBriefInfo.UserType == UserAccountType.Teacher) continue;
                // Teachers are skipped, and a user already listed by UserId is not added again, so
                // repeat calls only append newcomers and existing entries keep their check state.
                if (CommentUserPanel.Count(s => s.UserId.Equals(userBriefInfo.UserId)) <= 0)
                {
                    CommentUserPanel.Add(new LiveCommentUserPanelViewModel()
                    {
                        IsChecked = false,
                        UserAvater = string.IsNullOrEmpty(userBriefInfo.UserAvater) ? "" : userBriefInfo.UserAvater,
                        UserId = userBriefInfo.UserId,
                        UserName = Utils.StringCutting(userBriefInfo.UserName, 7, 6)
                    });
                }
            }
        }

        public List<CourseWareChoosingViewModel> GetAddedCourseWareChoosingViewModel()
        {
            List<CourseWareChoosingViewModel> models = new List<CourseWareChoosingViewModel>();
            foreach (var documentInfo in LiveGlobalInfoProvider.DocumentList)
            {
                // Skips documents that are already items, so each call returns only the new ones
                // while the internal list keeps them all.
                if (_courseWareChoosingViewModels.Count(s => s.Id.Equals(documentInfo.TransDocumentInfo.ID) ) > 0) continue;
                FileExtensionInfo fileExtensionInfo = FileExtensionInfo.CreateObjectByStr(documentInfo.TransDocumentInfo.Extension);
                // Documents with no parsable extension info, or whose take-class ID differs from
                // the current session's (compared case-insensitively), are left out.
                if (fileExtensionInfo == null || !fileExtensionInfo.TakeClassId.Equals(LiveGlobalInfoProvider.TakeClassLogId, StringComparison.OrdinalIgnoreCase)) continue;

                // Title pairs the course name with two lesson numbers derived from CourseIndex:
                // for CourseIndex 3 it reads 第 5/6 节课.
                CourseWareChoosingViewModel model = new CourseWareChoosingViewModel()
                {
                    CourseWareName = documentInfo.TransDocumentInfo.Name,
                    IsChecked = false,
                    Title = LiveGlobalInfoProvider.CourseName + "_" + $"第 {LiveGlobalInfoProvider.CourseIndex*2-1}/{LiveGlobalInfoProvider.CourseIndex*2} 节课",
                    UploadTime = fileExtensionInfo.UploadTime.ToShortTimeString(),
                    Id = documentInfo.TransDocumentInfo.ID,
                    SourcePath = LivingCore.GetSourceUrl(documentInfo.TransDocumentInfo.UrlPrefix, documentInfo.TransDocumentInfo.SourceFileType)
                };
                _courseWareChoosingViewModels.Add(model);
                models.Add(model);
            }
            return models;
        }

        private void InitUploadViewModel()
        {
            FileUploadingPanelViewModels = new List<FileUploadingPanelViewModel>();
            for (int i = 0; i < 2; i++)
            {
                FileUploadingPanelViewModel vm = i == 0 ? new FileUploadingPanelViewModel("作业", _courseId) : new FileUploadingPanelViewModel("课件", _courseId);
                vm.OnUploadCompleted += (sender, s) =>
                {
                    // The completion string is split at the first underscore; the first piece is the
                    // key and the rest is the path. For 作业_a_b.doc the key is 作业 and the path
                    // a_b.doc. A repeat upload under the same key overwrites the earlier path.
                    var ss = s.Split(new[] { '_' }, 2);
                    var serverPath = string.Join("_", ss.Skip(1));
                    if (_fileUplodaServerPathDic.ContainsKey(ss[0]))
                    {
                        _fileUplodaServerPathDic[ss[0]] = serverPath;
                    }
                    else
                    {
                        _fileUplodaServerPathDic.Add(ss[0], serverPath);
                    }
                    // Runs after the path is stored, so the key exists before the count drops.
                    SubtractUploadCount();
                };
                vm.OnUploadStarted += (sender, args) => { AddUploadCount(); };
                // A cancel also ends an upload, so it decrements the counter just as a completion
                // does.
                vm.OnUploadCanceld += (sender, args) =>
                {
                    SubtractUploadCount();
                    Messenger.Default.Send(new MessengerTransmissionModel() { ShowMessage = "已取消，并删除了该文件!" },
                        ConfigurationHelper.TokenWaterMarkTooltip);
                };
                vm.OnFileDelete += (sender, s) =>
                {
                    // Removing the key makes the matching commit fail its upload check until
                    // another upload completes.
                    if (_fileUplodaServerPathDic.ContainsKey(s))
                    {
                        _fileUplodaServerPathDic.Remove(s);
                    }
                    Messenger.Default.Send(new MessengerTransmissionModel() { ShowMessage = "已删除!" },
                        ConfigurationHelper.TokenWaterMarkTooltip);
                };
                FileUploadingPanelViewModels.Add(vm);
            }
        }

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
                // Throws instead of going negative, so a completion or cancel without a matching
                // start surfaces as an exception.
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

        private async Task CommentCommitAction()
        {
            ErrorInfo = string.Empty;

            // The checks run in order, and the first failure sets ErrorInfo and stops; content
            // that is only whitespace counts as empty.
            if (CommentUserPanel.Count(s => s.IsChecked) <= 0)
            {
                ErrorInfo = "请至少选择一位同学进行操作！";
                return;
            }

            if (string.IsNullOrEmpty(CommentContent.Trim()))
            {
                ErrorInfo = "评论内容不能为空！";
                return;
            }

            await CommentStudent();
        }

        private async Task CommentStudent()
        {
            ErrorInfo = string.Empty;

            // IDs are collected from the checked entries at send time; on success only the text is
            // cleared and the student checks remain.
            var checkedIdList =
                CommentUserPanel.Where(s => s.IsChecked)
                    .Select(s => s.UserId)
                    .ToList<string>();
            await CommandWrapper.Wrapper(async () => await _commentService.MutilCommentStudent(_courseId, CommentContent, checkedIdList), model =>
            {
                if (model.Success)
                {
                    Messenger.Default.Send(new MessengerTransmissionModel() {ShowMessage = "评论成功!"},
                        ConfigurationHelper.TokenWaterMarkTooltip);
                    CommentContent = string.Empty;
                }
                else
                {
                    ErrorInfo = model.Reason;
                }
            });
            
        }

        private async Task HomeWorkCommitAction()
        {
            ErrorInfo = string.Empty;

            // No homework upload may be running, and both a non-blank description and a completed
            // homework upload are required before anything is sent.
            if (FileUploadingPanelViewModels.Any(s => s.ButtonName.Equals("作业") && !s.IsUploadButtonEnable))
            {
                ErrorInfo = "仍有未上传完成的文件，不能提交！";
                return;
            }
            if (string.IsNullOrEmpty(HomeWorkDecrbe.Trim()))
            {
                ErrorInfo = "作业描述不能为空！";
                return;
            }
            if (!_fileUplodaServerPathDic.ContainsKey("作业"))
            {
                ErrorInfo = "未上传作业，不能提交！";
                return;
            }
            await UploadHomeWorkOrCourseWare();
        }

        /// <summary>
        /// Acts only on the homework entry; courseware goes through CourseWareCommitAction.
        /// </summary>
        private async Task UploadHomeWorkOrCourseWare()
        {
            if (_fileUplodaServerPathDic.ContainsKey("作业"))
            {
                // The homework name is derived from the stored server path. On success the
                // description and the homework panel are reset, and the dictionary entry is
                // removed.
                var homeworkName = Utils.GetFileName(_fileUplodaServerPathDic["作业"], "_");
                await CommandWrapper.Wrapper(async () => await _courseService.UploadHomeWork(_courseId, _takeClassLogId, homeworkName, HomeWorkDecrbe, _fileUplodaServerPathDic["作业"], LiveGlobalInfoProvider.CourseIndex), model =>
                {
                    if (model.Success)
                    {
                        HomeWorkDecrbe = "";
                        _fileUplodaServerPathDic.Remove("作业");
                        FileUploadingPanelViewModels.FirstOrDefault(s => s.ButtonName.Equals("作业"))?.ReInit();
                        Messenger.Default.Send(new MessengerTransmissionModel() { ShowMessage = "上传成功!" },
                            ConfigurationHelper.TokenWaterMarkTooltip);
                    }
                    else
                    {
                        ErrorInfo = model.Reason;
                    }
                });
            }
        }

        private async Task CourseWareCommitAction()
        {
            ErrorInfo = string.Empty;

            if (FileUploadingPanelViewModels.Any(s => s.ButtonName.Equals("课件") && !s.IsUploadButtonEnable))
            {
                ErrorInfo = "仍有未上传完成的文件，不能提交！";
                return;
            }
            //至少需要上传或选择一个课件
            if (!_fileUplodaServerPathDic.ContainsKey("课件"))
            {
                if (_courseWareChoosingViewModels.Count(s => s.IsChecked) <= 0)
                {
                    ErrorInfo = "未 上传/选择 课件，不能提交！";
                    return;
                }
            }
            List<BatchCourseWareModel> courseWareModels = new List<BatchCourseWareModel>();
            // Checked documents come first, each titled with its full name and pointing at its
            // source URL.
            foreach (var courseWareModel in _courseWareChoosingViewModels.Where(s => s.IsChecked))
            {
                BatchCourseWareModel model = new BatchCourseWareModel()
                {
                    CourseId = _courseId,
                    CourseTimeIndex = LiveGlobalInfoProvider.CourseIndex,
                    TakeClassLogId = _takeClassLogId,
                    Title = courseWareModel.CourseWareName,
                    Url = courseWareModel.SourcePath
                };
                courseWareModels.Add(model);
            }
            //上传课件
            if (_fileUplodaServerPathDic.ContainsKey("课件"))
            {
                BatchCourseWareModel model = new BatchCourseWareModel()
                {
                    CourseId = _courseId,
                    CourseTimeIndex = LiveGlobalInfoProvider.CourseIndex,
                    TakeClassLogId = _takeClassLogId,
                    Title = Utils.GetFileName(_fileUplodaServerPathDic["课件"], "_"),
                    Url = _fileUplodaServerPathDic["课件"]
                };
                courseWareModels.Add(model);
            }
            // The whole list goes out as one JSON array whose field names come from the
            // JsonProperty attributes; on success the courseware upload panel is reset, its stored
            // path removed and the checked items cleared.
            await CommandWrapper.Wrapper(async () => await _courseService.UploadCourseWareBatch(JsonConvert.SerializeObject(courseWareModels)),
                model =>
                {
                    if (model.Success)
                    {
                        FileUploadingPanelViewModels.FirstOrDefault(s => s.ButtonName.Equals("课件"))?.ReInit();
                        _fileUplodaServerPathDic.Remove("课件");
                        foreach (var item in _courseWareChoosingViewModels.Where(s => s.IsChecked))
                        {
                            item.IsChecked = false;
                        }
                        Messenger.Default.Send(new MessengerTransmissionModel() {ShowMessage = "上传成功!"},
                            ConfigurationHelper.TokenWaterMarkTooltip);
                    }
                    else
                    {
                        ErrorInfo = model.Reason;
                    }
                });
        }

        #endregion

        /// <summary>
        /// Shape of one batch item; the JsonProperty names are the keys the batch call receives.
        /// </summary>
        protected class BatchCourseWareModel
        {
            [JsonProperty("courseId")]
            public string CourseId { get; set; }
            [JsonProperty("takeClassLogId")]
            public string TakeClassLogId { get; set; }

            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("url")]
            public string Url { get; set; }
            [JsonProperty("courseTimeIndex")]
            public int CourseTimeIndex { get; set; }
        }
    }
}
