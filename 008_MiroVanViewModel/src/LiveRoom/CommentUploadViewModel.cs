/*
 * Backs a live-room dialog where the user either posts one comment to several chosen users or
 * submits homework and courseware files. The constructor builds a user panel from
 * EngineProvider.UserInfo and two upload panels. Events from the upload panels keep a count of
 * uploads in progress and a map from upload label to server path. CommitAction checks its inputs
 * according to the selected mode, then calls the comment service once or the course service once
 * per stored file. The two mode checkboxes turn each other off and swap which section is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.Model.Live;
using MiroVan.IServices.Comment;
using MiroVan.Infrastructure.DI;
using MiroVan.Model;
using MiroVan.IServices.Course;
using MiroVan.ViewModel.ViewModelHelper;
using MiroVan.ViewModel.UserControl;
using MiroVan.CommonHelper.ExceptionHandler;

namespace MiroVan.ViewModel.LiveRoom
{
    public class CommentUploadViewModel:ViewModelBase
    {
        /// <summary>
        /// Both parameters are read once, when the view model is created; the upload calls use
        /// these values.
        /// </summary>
        private readonly string _courseId = ParameterTransmissionHelper.GetParameter<string>("courseId");
        private readonly string _takeClassLogId = ParameterTransmissionHelper.GetParameter<string>("takeClassLogId");
        private readonly ICommentService _commentService = IocManager.Current.ResolveOptional<ICommentService>();
        private readonly ICourseService _courseService = IocManager.Current.ResolveOptional<ICourseService>();

        /// <summary>
        /// 评价用户信息
        /// </summary>
        private Dictionary<string, AgoraUserInfoModel> _userInfo;
        private bool _isCommentChecked;
        private bool _isUploadHomeWorkChecked;
        private Visibility _commentVisibility;
        private Visibility _uploadHomeworkVisibility;
        private string _commentContent;
        private string _homeworkDecribe;
        private string _errorInfo;

        /// <summary>
        /// Holds one entry per upload label. The key is the text before the first underscore of a
        /// completion string, and the value is the rest. Entries are replaced on re-upload, removed
        /// on delete, and never cleared after a submit.
        /// </summary>
        private readonly Dictionary<string, string> _fileUplodaServerPathDic = new Dictionary<string, string>(2);
        public List<string> SelectedCommentUserId { get; set; }
        public List<LiveCommentUserPanelViewModel> CommentUserPanel { get; set; }
        public List<FileUploadingPanelViewModel> FileUploadingPanelViewModels { get; set; }
        /// <summary>
        /// Goes up when an upload starts and down when it completes or is cancelled. CommitAction
        /// refuses to upload files while it is above zero.
        /// </summary>
        private int _uploadingCount;
        private readonly object _lock = new object();

        public bool IsCommentChecked
        {
            get { return _isCommentChecked; }
            // The other flag is cleared only when both would be true. Setting this flag to false
            // never turns the other one on, so both can end up false.
            set
            {
                _isCommentChecked = value;
                if (_isCommentChecked && IsUploadHomeWorkChecked)
                {
                    // This re-enters the other setter with false, so its branch does not run and
                    // the calls do not loop.
                    IsUploadHomeWorkChecked = false;
                    CommentVisibility = Visibility.Visible;
                    UploadHomeworkVisibility = Visibility.Collapsed;
                    // Back in comment mode, every user is checked again and made selectable.
                    SetUserInfoPanelAllCheckedAndEnable();
                }
                RaisePropertyChanged(() => IsCommentChecked);
            }
        }

        public bool IsUploadHomeWorkChecked
        {
            get { return _isUploadHomeWorkChecked; }
            set
            {
                _isUploadHomeWorkChecked = value;
                if (_isUploadHomeWorkChecked && IsCommentChecked)
                {
                    IsCommentChecked = false;
                    CommentVisibility = Visibility.Collapsed;
                    UploadHomeworkVisibility = Visibility.Visible;
                    // The upload calls do not use the selected users. Checking everyone only lets
                    // the "at least one selected" check in CommitAction pass, unless the panel is
                    // empty.
                    SetUserInfoPanelAllCheckedAndDisable();
                }
                RaisePropertyChanged(() => IsUploadHomeWorkChecked);
            }
        }

        public Visibility CommentVisibility
        {
            get { return _commentVisibility; }
            set { _commentVisibility = value;
                RaisePropertyChanged(() => CommentVisibility);
            }
        }

        public Visibility UploadHomeworkVisibility
        {
            get { return _uploadHomeworkVisibility; }
            set { _uploadHomeworkVisibility = value;
                RaisePropertyChanged(() => UploadHomeworkVisibility);
            }
        }

        public string CommentContent
        {
            get { return _commentContent; }
            set
            {
                _commentContent = value;
                RaisePropertyChanged(() => CommentContent);
            }
        }

        public string HomeWorkDecrbe
        {
            get { return _homeworkDecribe; }
            set
            {
                _homeworkDecribe = value;
                RaisePropertyChanged(() => HomeWorkDecrbe);
            }
        }

        public string ErrorInfo
        {
            get { return _errorInfo; }
            set
            {
                _errorInfo = value;
                RaisePropertyChanged(() => ErrorInfo);
            }
        }

        public ICommand CommitCommand { get; set; }

        public CommentUploadViewModel()
        {
            // The panels must exist before the mode flags are set. The upload flag is still false
            // here, so setting IsCommentChecked does not change visibility or the users. That is
            // why both visibilities are set explicitly, and users start unchecked.
            InitData();
            
            IsCommentChecked = true;
            CommentVisibility = Visibility.Visible;
            UploadHomeworkVisibility = Visibility.Collapsed;
            CommitCommand = new RelayCommand(async () => await CommitAction());
        }

        private void InitData()
        {
            _userInfo = new Dictionary<string, AgoraUserInfoModel>();
            CommentUserPanel= new List<LiveCommentUserPanelViewModel>();
            foreach (AgoraUserInfoModel model in EngineProvider.UserInfo.Values)
            {
                // Users of type InnerClient are left out of both the lookup and the panel.
                if (model.UserType != UserAccountType.InnerClient)
                {
                    // Dictionary.Add throws if two engine entries share a UserId.
                    _userInfo.Add(model.UserId,model);
                    CommentUserPanel.Add(new LiveCommentUserPanelViewModel()
                    {
                        IsChecked = false,
                        UserAvater = string.IsNullOrEmpty(model.UserAvater) ? "" : model.UserAvater,//默认头像
                        UserId = model.UserId,
                        UserName = Utils.StringCutting(model.UserName, 7, 6, "...")
                    });
                }
            }
            ErrorInfo = string.Empty;
            // Starting from an empty string lets CommitAction call Trim on the first commit.
            CommentContent = string.Empty;

            InitUploadViewModel();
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
                // A decrement at zero throws instead of going negative. The exception surfaces
                // inside the upload panel's event handler.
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

        private void SetUserInfoPanelAllCheckedAndDisable()
        {
            foreach (LiveCommentUserPanelViewModel model in CommentUserPanel)
            {
                model.IsChecked = true;
                model.IsEnable = false;
            }
        }

        private void SetUserInfoPanelAllCheckedAndEnable()
        {
            foreach (LiveCommentUserPanelViewModel model in CommentUserPanel)
            {
                model.IsChecked = true;
                model.IsEnable = true;
            }
        }

        private void InitUploadViewModel()
        {
            FileUploadingPanelViewModels = new List<FileUploadingPanelViewModel>();
            // Index 0 builds the homework panel and index 1 the courseware panel.
            // UploadHomeWorkOrCourseWare later looks up these same two labels as keys.
            for (int i = 0; i < 2; i++)
            {
                FileUploadingPanelViewModel model = i == 0 ? new FileUploadingPanelViewModel("作业", _courseId) : new FileUploadingPanelViewModel("课件", _courseId);
                model.OnUploadCompleted += (sender, s) =>
                {
                    // With a count of 2, only the first underscore splits. For example,
                    // "K_a_b.doc" gives key "K" and path "a_b.doc". A string with no underscore
                    // gives one element, so reading strs[1] would throw.
                    string[] strs = s.Split(new[] {'_'}, 2);
                    if (_fileUplodaServerPathDic.ContainsKey(strs[0]))
                    {
                        _fileUplodaServerPathDic[strs[0]] = strs[1];
                    }
                    else
                    {
                        _fileUplodaServerPathDic.Add(strs[0], strs[1]);
                    }
                    // The path is recorded before the counter drops, so it is already in the map
                    // by the time the count reaches zero.
                    SubtractUploadCount();
                };
                model.OnUploadStarted += (sender, args) =>
                {
                    AddUploadCount();
                };
                model.OnUploadCanceld += (sender, args) =>
                {
                    // A cancelled upload only lowers the counter; no path is stored for it.
                    SubtractUploadCount();
                    Messenger.Default.Send(new MessengerTransmissionModel() {ShowMessage = "已取消，并删除了该文件!"}, ConfigurationHelper.TokenWaterMarkTooltip);
                };
                model.OnFileDelete += (sender, s) =>
                {
                    // Deleting a file removes its stored path but leaves the counter unchanged.
                    if (_fileUplodaServerPathDic.ContainsKey(s))
                    {
                        _fileUplodaServerPathDic.Remove(s);
                    }
                    Messenger.Default.Send(new MessengerTransmissionModel() {ShowMessage = "已删除!"},
                        ConfigurationHelper.TokenWaterMarkTooltip);
                };
                FileUploadingPanelViewModels.Add(model);
            }
        }

        private async Task CommitAction()
        {
            // The old message is cleared first, so a commit that passes every check leaves
            // ErrorInfo empty unless a service call fails.
            ErrorInfo = string.Empty;
            if (CommentUserPanel.Count(s => s.IsChecked) <= 0)
            {
                ErrorInfo = "请至少选择一位同学进行操作！";
                return;
            }
            // Any state other than comment mode, including both flags false, takes the upload
            // branch.
            if (IsCommentChecked)
            {
                // Trim makes a whitespace-only comment count as empty.
                if (string.IsNullOrEmpty(CommentContent.Trim()))
                {
                    ErrorInfo = "评论内容不能为空！";
                    return;
                }
                await CommentStudent();
            }
            else
            {
                if (string.IsNullOrWhiteSpace(HomeWorkDecrbe))
                {
                    ErrorInfo = "作业描述不能为空！";
                    return;
                }
                // Checked before the map, so a half-finished upload reports "still uploading"
                // rather than "nothing uploaded".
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
        }

        private async Task CommentStudent()
        {
            // All checked users go out in a single service call with the same comment text.
            var checkedIdList = CommentUserPanel.Where(s => s.IsChecked).Select(s => s.UserId).ToList();
            // The callback receives the service's response model. Success shows a tooltip through
            // the Messenger; failure sets ErrorInfo.
            await CommandWrapper.Wrapper(async () => await _commentService.MutilCommentStudent(_courseId,CommentContent,checkedIdList),(Action<BllResponseDataModel<object>>)(model =>
             {
                if (model.Success)
                {
                    Messenger.Default.Send(new MessengerTransmissionModel() { ShowMessage = "评论成功!" }, ConfigurationHelper.TokenWaterMarkTooltip); 
                }
                else
                {
                    ErrorInfo = "评价失败，请重试！";
                }
            }));
        }

        private async Task UploadHomeWorkOrCourseWare()
        {
            // Each flag starts true, so a kind with no stored file counts as done. For example, if
            // only courseware is stored, the success message depends on the courseware call alone.
            bool isHomeWorkSuccess = true;
            bool isCourseWareSuccess = true;
            if (_fileUplodaServerPathDic.ContainsKey("作业"))
            {
                string fileName = Utils.GetFileName(_fileUplodaServerPathDic["作业"], "_");
                // The flag goes false just before the call and returns to true only when the
                // response reports Success.
                isHomeWorkSuccess = false;
                // Only the homework call sends HomeWorkDecrbe. EngineProvider.DynamicKeyModel is
                // read directly here, so this relies on ReadyToOpenClass having set it.
                await CommandWrapper.Wrapper(async () => await _courseService.UploadHomeWork(_courseId, _takeClassLogId, fileName,
                    HomeWorkDecrbe, _fileUplodaServerPathDic["作业"], EngineProvider.DynamicKeyModel.CourseTimeIndex), (Action<BllResponseDataModel<object>>) 
                    (model =>
                    {
                        if (model.Success)
                        {
                            isHomeWorkSuccess = true;
                        }
                        else
                        {
                            ErrorInfo = "上传失败，请重试！";
                        }
                    }));
            }

            // This runs whether or not the homework call succeeded, so a homework failure does not
            // skip the courseware upload.
            if (_fileUplodaServerPathDic.ContainsKey("课件"))
            {
                string fileName = Utils.GetFileName(_fileUplodaServerPathDic["课件"], "_");
                isCourseWareSuccess = false;
                await CommandWrapper.Wrapper(async () => await _courseService.UploadCourseWare(_courseId, _takeClassLogId, fileName,
                    _fileUplodaServerPathDic["课件"], EngineProvider.DynamicKeyModel.CourseTimeIndex),
                    (Action<BllResponseDataModel<object>>) (model =>
                    {
                        if (model.Success)
                        {
                            isCourseWareSuccess = true;
                        }
                        else
                        {
                            ErrorInfo = "上传失败，请重试！";
                        }
                    }));
            }

            // The tooltip appears only when every attempted upload succeeded. Any failure has
            // already set ErrorInfo.
            if (isCourseWareSuccess && isHomeWorkSuccess)
            {
                Messenger.Default.Send(new MessengerTransmissionModel() { ShowMessage = "上传成功!" }, ConfigurationHelper.TokenWaterMarkTooltip);     
            }
        }

    }
}
