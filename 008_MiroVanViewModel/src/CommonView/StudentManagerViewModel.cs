/*
 * Shows one course's students page by page and lets the teacher write a comment on one of them.
 * The constructor reads the course id from the application-wide properties and builds a paging
 * helper whose callback stores each fetched page in _student and copies the total count. InitData
 * runs that helper and turns the stored page into panel view models for binding. A panel's comment
 * command builds a fresh popup view model, wires its commit action to the course service and sends
 * it through the messenger under the student comment popup token.
 */
using GalaSoft.MvvmLight;
using MiroVan.Model;
using MiroVan.Model.Student;
using MiroVan.ViewModel.UserControl;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System;
using MiroVan.IServices.Course;
using MiroVan.Infrastructure.DI;
using MiroVan.ViewModel.ViewModelHelper;
using System.Linq;
using System.Threading.Tasks;

namespace MiroVan.ViewModel.CommonView
{
    public class StudentManagerViewModel : ViewModelBase
    {
        /// <summary>
        /// Current page of students, written by the paging callback in InitPage and read by
        /// InitData and OnClickedComment; it stays null until a page has loaded successfully.
        /// </summary>
        private List<StudentPanelItem> _student;

        private int _totalDataCount;

        /// <summary>
        /// Resolved in the constructor after InitPage has run, and used only inside the commit
        /// action built in OnClickedComment.
        /// </summary>
        private readonly ICourseService _courseService;

        private bool _canOpenClass = false;

        /// <summary>
        /// Course whose students are listed and commented on; it stays null when the application
        /// properties hold no course detail id, and that value is still passed as the courseId
        /// paging parameter.
        /// </summary>
        private string _courseId;

        private DateTime _timeToCorse;

        public CommentPopupViewModel CommentPopupViewModel { get; set; }

        public PagingViewModel<StudentPanelItem> PagingViewModel { get; set; }

        private string _currentCommentUserId;

        public int TotalDataCount
        {
            get
            {
                return _totalDataCount;
            }

            set
            {
                _totalDataCount = value;
                RaisePropertyChanged<int>(() => TotalDataCount);
            }
        }

        /// <summary>
        /// Replaced with a new list on each InitData call rather than edited in place.
        /// </summary>
        public List<StudentPanelViewModel> StudentPanelItems { get; set; }

        public bool CanOpenClass
        {
            get { return _canOpenClass; }
            set
            {
                _canOpenClass = value;
                RaisePropertyChanged<bool>(() => CanOpenClass);
            }
        }

        public StudentManagerViewModel()
        {
            CommentPopupViewModel = new CommentPopupViewModel();
            if (System.Windows.Application.Current.Properties[ConfigurationHelper.CourseDetailId] != null)
            {
                _courseId = System.Windows.Application.Current.Properties[ConfigurationHelper.CourseDetailId].ToString();
            }

            // Paging must exist before InitData is called, because InitData awaits
            // PagingViewModel.Init. The paging strategy gets the course id as a "courseId"
            // key-value parameter.
            InitPage(new KeyValuePair<string, string>("courseId", _courseId));

            _timeToCorse = (System.Windows.Application.Current.Properties[ConfigurationHelper.TimeToCourse] != null ? Convert.ToDateTime(System.Windows.Application.Current.Properties[ConfigurationHelper.TimeToCourse]) : new DateTime(1970, 1, 1));

            _courseService = IocManager.Current.ResolveOptional<ICourseService>();
        }

        /// <summary>
        /// After the paging helper's Init finishes, builds one panel view model per student in
        /// _student. If no page has loaded yet, StudentPanelItems is left as it was.
        /// </summary>
        public async Task InitData(int currentPageSize)
        {
            await PagingViewModel.Init(currentPageSize);
            // 翻页之后，重新绘制scrollViewer
            if (_student != null)
            {
                StudentPanelItems = new List<StudentPanelViewModel>(_student.Count);
                foreach (var item in _student)
                {
                    var viewModel = new StudentPanelViewModel();

                    viewModel.StudentPanelItem = item;

                    // The first panel drops its bottom edge and the last panel drops its top edge,
                    // while middle panels keep all four edges. With three students this gives
                    // (1,1,1,0), then (1,1,1,1), then (1,0,1,1). A single student keeps all four
                    // edges.
                    if (_student.Count == 1)
                    {
                        viewModel.PanelBorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
                    }
                    else if (item == _student[0])
                    {
                        viewModel.PanelBorderThickness = new System.Windows.Thickness(1, 1, 1, 0);
                    }
                    else if (item == _student[_student.Count - 1])
                    {
                        viewModel.PanelBorderThickness = new System.Windows.Thickness(1, 0, 1, 1);
                    }
                    else
                    {
                        viewModel.PanelBorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
                    }

                    // Each panel gets its own command, whose parameter is treated as the student's
                    // id and used by OnClickedComment to look up the name.
                    viewModel.CommentCommand = new GalaSoft.MvvmLight.Command.RelayCommand<string>(OnClickedComment);

                    StudentPanelItems.Add(viewModel);
                }
            }
        }

        /// <summary>
        /// Each click replaces the previous popup view model with a new one that has placeholder
        /// text and a heading with the student's name. If the id is not in the current page, the
        /// name part of the heading is empty.
        /// </summary>
        private void OnClickedComment(string userId)
        {
            CommentPopupViewModel = new CommentPopupViewModel();
            CommentPopupViewModel.ContentWaterMark = "请输入评论，最多250个字";
            var userName = string.Empty;
            if (_student != null && _student.Count > 0)
            {
                var student = _student.FirstOrDefault(s => s.Id.Equals(userId));
                if (student != null)
                {
                    userName = student.UserName;
                }
            }
            CommentPopupViewModel.HeadContent = string.Format("对 \"{0} \" 同学的评论", userName);
            CommentPopupViewModel.IsShowCommentWindow = true;
            if (userId != CurrentCommentUserId)
            {
                CommentPopupViewModel.CommentContent = string.Empty;
            }
            CurrentCommentUserId = userId;

            // The commit action captures userId from this click, so the service call targets the
            // student whose panel was clicked. When the call returns, the popup closes and then
            // either a success tooltip is sent or the failure reason is shown as an exception
            // popup.
            CommentPopupViewModel.SetCommitCommand(async (commitContent, uId) =>
            {
                await CommandWrapper.Wrapper(() => this._courseService.CommentStudent(_courseId, userId, commitContent), model =>
                {
                    CommentPopupViewModel.IsShowCommentWindow = false;
                    if (model.Success)
                    {
                        Messenger.Default.Send<MessengerTransmissionModel>(new MessengerTransmissionModel { ShowMessage = "评论成功!" }, ConfigurationHelper.TokenWaterMarkTooltip);
                    }
                    else
                    {
                        PopupHandler.PopupException(model.Reason);
                    }
                });
            }, userId);

            // Sent last, after the commit action is set, so the receiver gets a fully configured
            // popup.
            Messenger.Default.Send<MessengerTransmissionModel>(new MessengerTransmissionModel { TransmissionData = this.CommentPopupViewModel }, ConfigurationHelper.TokenStudentCommentPopup);
        }

        public string CurrentCommentUserId
        {
            get { return _currentCommentUserId; }
            set
            {
                _currentCommentUserId = value;
                RaisePropertyChanged<string>(() => CurrentCommentUserId);
            }
        }

        // 翻页
        private void InitPage(params KeyValuePair<string, string>[] paramList)
        {
            // The callback keeps the last successful page in _student and updates TotalDataCount
            // from the helper's paging info. On failure, both keep their previous values.
            this.PagingViewModel = new PagingViewModel<StudentPanelItem>(new MiroVan.Services.PagingStrategy.CouseStudentManagerPagine(), ConfigurationHelper.RefreshListToken, model =>
            {
                    if (model.Success)
                    {
                        _student = model.Result;
                        TotalDataCount = PagingViewModel.PagingInfo.TotalDataCount;
                    }
            }, paramList);
        }

        private void OnCommentCommitted(BllResponseDataModel<object> model)
        {
            CommentPopupViewModel.IsShowCommentWindow = false;
            if (model.Success)
            {
                Messenger.Default.Send<MessengerTransmissionModel>(new MessengerTransmissionModel { ShowMessage = "评论成功!" }, ConfigurationHelper.TokenWaterMarkTooltip);
            }
            else
            {
                PopupHandler.PopupException(model.Reason);
            }
        }
    }
}
