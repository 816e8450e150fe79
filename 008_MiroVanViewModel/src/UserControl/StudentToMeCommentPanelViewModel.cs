/*
 * Backs one panel row for a comment a student left for the teacher, offering view comment, view
 * reply, delete and reply. Each action builds a fresh popup model and sends it through the default
 * messenger under a token. The check-content token serves both views, the delete-popup token
 * serves confirmation, and the reply-content token serves the reply dialog. The constructor's
 * callbacks run only when the user commits in a popup. StudentToMeCommentModel must be set before
 * any command fires.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Model.CommentManager;

namespace MiroVan.ViewModel.UserControl
{
    public class StudentToMeCommentPanelViewModel:ViewModelBase
    {
        /// <summary>
        /// Receives the comment Id after the user confirms deletion. When it is null, confirming
        /// only closes the dialog.
        /// </summary>
        private readonly Action<string> _deleteAction;
        /// <summary>
        /// Receives the comment Id first and the typed reply text second, once a non-blank reply is
        /// committed.
        /// </summary>
        private readonly Action<string, string> _commitAction;
        private Thickness _panelBorderThickness;


        /// <summary>
        /// 获取或设置学员评论实体
        /// </summary>
        public StudentToMeCommentModel StudentToMeCommentModel { get;set; }
        /// <summary>
        /// 获取或设置回复命令
        /// </summary>
        public ICommand ReplyCommand { get; set; }

        /// <summary>
        /// 获取或设置删除回复命令
        /// </summary>
        public ICommand DeleteReplyCommand { get; set; }

        /// <summary>
        /// 获取或设置查看评论命令
        /// </summary>
        public ICommand CheckCommentCommand { get; set; }

        /// <summary>
        /// 获取或设置查看回复命令
        /// </summary>
        public ICommand CheckReplyCommand { get; set; }

        /// <summary>
        /// 获取或设置面板的边框线大小
        /// </summary>
        public Thickness PanelBorderThickness
        {
            get { return _panelBorderThickness; }
            set
            {
                _panelBorderThickness = value;
                RaisePropertyChanged(()=>PanelBorderThickness);
            }
        }

        /// <summary>
        /// 初始化构造函数
        /// </summary>
        /// <param name="deleteAction">删除命令回调函数</param>
        /// <param name="commitAction">提交命令回调函数</param>
        public StudentToMeCommentPanelViewModel(Action<string> deleteAction, Action<string, string> commitAction)
        {
            CheckCommentCommand =new RelayCommand(CheckCommandAction);
            CheckReplyCommand =new RelayCommand(CheckReplyAction);
            DeleteReplyCommand =new RelayCommand(DeleteReplyAction);
            ReplyCommand=new RelayCommand(ReplyCommentAction);

            _deleteAction = deleteAction;
            _commitAction = commitAction;
        }


        /// <summary>
        /// 查看学员评论命令
        /// </summary>
        private void CheckCommandAction()
        {
            CommentContentPopupViewModel commentContentPopupViewModel=new CommentContentPopupViewModel();
            // The student's comment is shown with its star rating, so ShowStar is true here. No
            // date is passed for this view.
            commentContentPopupViewModel.CommentStar = StudentToMeCommentModel.CommentStar;
            commentContentPopupViewModel.CommentContent = StudentToMeCommentModel.CommentContent;
            commentContentPopupViewModel.IsOpen = true;
            commentContentPopupViewModel.ShowStar = true;
            Messenger.Default.Send(new MessengerTransmissionModel
            {
                TransmissionData = commentContentPopupViewModel
            }, ConfigurationHelper.TokenCheckCommentContent);
        }


        /// <summary>
        /// 查看回复命令
        /// </summary>
        private void CheckReplyAction()
        {
            CommentContentPopupViewModel commentContentPopupViewModel=new CommentContentPopupViewModel();
            // CommentStar is copied, but ShowStar is set to false below, so the rating stays
            // hidden while the reply is viewed.
            commentContentPopupViewModel.CommentStar = StudentToMeCommentModel.CommentStar;
            commentContentPopupViewModel.CommentContent = StudentToMeCommentModel.ReplyContent;
            commentContentPopupViewModel.ReplyTime = StudentToMeCommentModel.ReplyDate;
            commentContentPopupViewModel.IsOpen = true;
            commentContentPopupViewModel.ShowStar = false;
            Messenger.Default.Send(new MessengerTransmissionModel
            {
                TransmissionData = commentContentPopupViewModel
            }, ConfigurationHelper.TokenCheckCommentContent);
        }

        /// <summary>
        /// 删除回复命令
        /// </summary>
        private void DeleteReplyAction()
        {
            InformationPopupViewModel informationPopupViewModel=new InformationPopupViewModel();
            informationPopupViewModel.InfomationText = "确定删除？";
            informationPopupViewModel.IsOpen = true;
            // The model's Id is read when the user confirms, not when the popup opens.
            informationPopupViewModel.SetCommiteAction(() =>
            {
                informationPopupViewModel.IsOpen = false;
                _deleteAction?.Invoke(StudentToMeCommentModel.Id);
            });
            Messenger.Default.Send(new MessengerTransmissionModel
            {
                TransmissionData = informationPopupViewModel
            }, ConfigurationHelper.TokenDeletePopup);
        }


        /// <summary>
        /// 回复评论
        /// </summary>
        private void ReplyCommentAction()
        {
            // Each click creates a fresh reply dialog, which starts with no text and no error
            // message.
            ReplyCommentViewModel replyCommentViewModel=new ReplyCommentViewModel();
            replyCommentViewModel.IsOpen = true;
            // The parameterless callback closes over this dialog instance to read what the user
            // typed. ReplyCommentViewModel calls it only when ReplyContent is not null, empty or
            // whitespace.
            replyCommentViewModel.SetCommitAction(() =>
            {
                replyCommentViewModel.IsOpen = false;
                // For example, replying "Thanks" to a comment whose Id is "c1" calls the commit
                // callback with ("c1", "Thanks").
                _commitAction?.Invoke(StudentToMeCommentModel.Id,replyCommentViewModel.ReplyContent);
            });

            // The reply dialog goes out under its own token, separate from the view and delete
            // popups, so it can be handled apart from them.
            Messenger.Default.Send(new MessengerTransmissionModel
            {
                TransmissionData = replyCommentViewModel
            }, ConfigurationHelper.TokenReplyCommentContent);
        }
    }
}
