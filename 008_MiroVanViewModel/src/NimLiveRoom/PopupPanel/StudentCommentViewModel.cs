/*
 * Holds a star rating and comment text and sends them through ICourseService when
 * SubmitCommentCommand runs. An empty comment sets ErrorInfo and stops before any service call.
 * The result shows a success tooltip through the messenger or pops up the failure reason.
 */
using GalaSoft.MvvmLight;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.CommandWpf;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Infrastructure.DI;
using MiroVan.IServices.Course;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
    public class StudentCommentViewModel : ViewModelBase
    {
        /// <summary>
        /// 星级数量
        /// </summary>
        public int Star { get; set; }

        private string _content;

        public string Content
        {
            get { return _content; }
            set
            {
                _content = value;
                RaisePropertyChanged(() => Content);
            }
        }

        private string _errInfo;

        public string ErrorInfo
        {
            get { return _errInfo; }
            set
            {
                // Set only by the empty-content check; a later successful submit leaves the last
                // error text in place.
                _errInfo = value;
                RaisePropertyChanged(() => ErrorInfo);
            }
        }


        public ICommand SubmitCommentCommand { get; set; }

        private readonly ICourseService _courseService = IocManager.Current.ResolveOptional<ICourseService>();

        public StudentCommentViewModel()
        {
            SubmitCommentCommand = new RelayCommand(SubmitCommentAction);
        }

        /// <summary>
        /// The class id comes from LiveGlobalInfoProvider when the command runs, not when this view
        /// model is created.
        /// </summary>
        private async void SubmitCommentAction()
        {
            if (string.IsNullOrEmpty(Content))
            {
                ErrorInfo = "评论内容不能为空！";
                return;
            }
            // CommandWrapper runs the service call and passes its result model to the second
            // lambda, which branches on Success.
            await CommandWrapper.Wrapper(
                () => _courseService.StudentCommentTeacher(LiveGlobalInfoProvider.ClassId, Content, Star)
                , (model) =>
                {
                    if (model.Success)
                    {
                        Messenger.Default.Send(new MessengerTransmissionModel
                        {
                            ShowMessage = "评论成功!"
                        }, ConfigurationHelper.TokenWaterMarkTooltip);
                    }
                    else
                    {
                        PopupHandler.PopupException(model.Reason);
                    }
                });
        }
    }
}
