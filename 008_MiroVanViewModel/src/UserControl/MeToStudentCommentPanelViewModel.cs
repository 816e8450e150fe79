/*
 * Backs one panel row for a comment the teacher wrote to a student. Its three buttons open popups
 * rather than acting directly. Viewing the comment or its reply sends a fresh content popup model
 * through the default MVVM Light messenger under the check-content token. Deleting sends a
 * confirmation popup under the delete-popup token. The delete callback given to the constructor
 * runs only after the user confirms, and it receives the comment's Id. MeToStudentCommentModel
 * must be set before any command fires, because every action reads it.
 */
using System;
using GalaSoft.MvvmLight;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Model.CommentManager;

namespace MiroVan.ViewModel.UserControl
{
    public class MeToStudentCommentPanelViewModel:ViewModelBase
    {
        private Thickness _panelBorderThickness;
        /// <summary>
        /// Handler that receives the Id of the comment to delete. When it is null, confirming a
        /// deletion only closes the dialog.
        /// </summary>
        private readonly Action<string> _deleteAction;

        /// <summary>
        /// 获取或设置学员评论实体
        /// </summary>
        public MeToStudentCommentModel MeToStudentCommentModel { get;set; }

        /// <summary>
        /// 获取或设置删除评论命令
        /// </summary>
        public ICommand DeleteCommentCommand { get; set; }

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
        /// <param name="deleteAction">删除回调函数</param>
        public MeToStudentCommentPanelViewModel(Action<string> deleteAction)
        {
            CheckCommentCommand=new RelayCommand(CheckCommandAction);
            CheckReplyCommand=new RelayCommand(CheckReplyAction);
            DeleteCommentCommand=new RelayCommand(DeleteCommentAction);
            _deleteAction = deleteAction;
        }

        /// <summary>
        /// 查看学员评论内容
        /// </summary>
        private void CheckCommandAction()
        {
            // A new popup model is built on every click, so no text or open state carries over
            // from an earlier view. Star display is off for both the comment view and the reply
            // view.
            CommentContentPopupViewModel commentContentPopupViewModel=new CommentContentPopupViewModel();
            commentContentPopupViewModel.CommentContent = MeToStudentCommentModel.CommentContent;
            commentContentPopupViewModel.ReplyTime = MeToStudentCommentModel.CommentDate;
            commentContentPopupViewModel.IsOpen = true;
            commentContentPopupViewModel.ShowStar = false;
            // Send does not wait for the popup to be shown. If no recipient is registered for this
            // token, the click has no visible effect.
            Messenger.Default.Send(new MessengerTransmissionModel
            {
                TransmissionData =commentContentPopupViewModel
            }, ConfigurationHelper.TokenCheckCommentContent);
        }

        /// <summary>
        /// 查看回复内容
        /// </summary>
        private void CheckReplyAction()
        {
            CommentContentPopupViewModel commentContentPopupViewModel = new CommentContentPopupViewModel();
            // Works the same way as viewing the comment, but shows the reply text and reply date
            // instead of the comment text and comment date.
            commentContentPopupViewModel.CommentContent = MeToStudentCommentModel.ReplyContent;
            commentContentPopupViewModel.ReplyTime = MeToStudentCommentModel.ReplyDate;
            commentContentPopupViewModel.IsOpen = true;
            commentContentPopupViewModel.ShowStar = false;
            Messenger.Default.Send(new MessengerTransmissionModel
            {
                TransmissionData = commentContentPopupViewModel
            }, ConfigurationHelper.TokenCheckCommentContent);
        }

        /// <summary>
        /// 删除评论命令
        /// </summary>
        private void DeleteCommentAction()
        {
            InformationPopupViewModel informationPopupViewModel = new InformationPopupViewModel();
            informationPopupViewModel.InfomationText = "确定删除？";
            informationPopupViewModel.IsOpen = true;
            // The closure captures this popup instance and reads MeToStudentCommentModel.Id only
            // when the user commits. If the model was replaced in between, the newer Id is the one
            // passed on.
            informationPopupViewModel.SetCommiteAction(() =>
            {
                // The popup's own commit command also clears IsOpen after this callback returns.
                // Clearing it here first hides the dialog before the delete handler runs.
                informationPopupViewModel.IsOpen = false;
                _deleteAction?.Invoke(MeToStudentCommentModel.Id);
            });
            Messenger.Default.Send(new MessengerTransmissionModel
            {
                TransmissionData =informationPopupViewModel
            }, ConfigurationHelper.TokenDeletePopup);
        }
    }

}
