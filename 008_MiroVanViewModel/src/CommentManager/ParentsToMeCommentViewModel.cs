/*
 * Builds panel view models for a paged list of comments addressed to the current user, and lets
 * the user reply to one or delete that reply. The constructor resolves the comment service and
 * creates a paging view model whose callback stores each successful page's results in a private
 * list. InitData must be awaited before the panels are read: it awaits the paging initialisation,
 * then builds one panel per stored comment, each with a delete-reply callback, a reply callback
 * and a border. Each callback calls the service first. Only on success does it update the matching
 * cached comment; on failure it sends the reason to the exception handler.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices.Comment;
using MiroVan.Model;
using MiroVan.Model.CommentManager;
using MiroVan.Services.PagingStrategy;
using MiroVan.ViewModel.ViewModelHelper;
using MiroVan.ViewModel.UserControl;

using MiroVan.Infrastructure.DI;

namespace MiroVan.ViewModel.CommentManager
{
    public class ParentsToMeCommentViewModel
    {
        private ICommentService _commentService;

        #region Properties
        public List<StudentToMeCommentPanelViewModel> StudentToMeCommentPanelViewModels { get; set; }
        public PagingViewModel<StudentToMeCommentModel> PagingViewModel { get; set; }
        /// <summary>
        /// Set only by the paging callback on a successful result, so a failed page keeps the
        /// previous list, and it stays null until some page succeeds.
        /// </summary>
        List<StudentToMeCommentModel> _studentToMeComments { get; set; }
        #endregion

        #region Constructors
        public ParentsToMeCommentViewModel()
        {
            _commentService = IocManager.Current.ResolveOptional<ICommentService>();
            InitPage();
        }
        #endregion

        #region Private Methods
        private void InitPage(params KeyValuePair<string, string>[] paramList)
        {
            PagingViewModel = new PagingViewModel<StudentToMeCommentModel>(new ParentsToMeCommentPaging(), ConfigurationHelper.RefreshListToken, (model) =>
            {
                if (model.Success)
                    _studentToMeComments = model.Result;
            }, paramList);
        }
        #endregion

        #region Public Methods
        public async Task InitData(int currentPageSize)
        {
            await PagingViewModel.Init(currentPageSize);
            // Rebuilt on every call, so old panels are discarded even when no comments are stored.
            StudentToMeCommentPanelViewModels = new List<StudentToMeCommentPanelViewModel>();
            if (_studentToMeComments != null)
            {
                foreach (var comment in _studentToMeComments)
                {
                    StudentToMeCommentPanelViewModel model = new StudentToMeCommentPanelViewModel(async (replyId) =>
                    {
                        // Deleting a reply keeps the comment itself. On success, the cached
                        // comment whose Id equals replyId is marked replyable again, so the reply
                        // id passed here is matched against comment ids.
                        await CommandWrapper.Wrapper(async () => await _commentService.DeleteReplyComment(replyId), async result =>
                        {
                            if (!result.Success)
                            {
                                // On failure the method returns here, so the cache and the tooltip
                                // are untouched.
                                Messenger.Default.Send(result.Reason, ConfigurationHelper.TokenExceptionHandler);
                                return;
                            }
                            await PagingViewModel.OperateCacheData((comments) =>
                            {
                                StudentToMeCommentModel scm = comments.FirstOrDefault(s => s.Id.Equals(replyId));
                                if (scm != null)
                                {
                                    scm.IsCanReply = true;
                                    return true;
                                }
                                return false;
                            });
                            Messenger.Default.Send(new MessengerTransmissionModel() { ShowMessage = "删除成功!" }, ConfigurationHelper.TokenWaterMarkTooltip);
                        });
                    }, async (id, replyContent) =>
                    {
                        // A reply is sent with the comment id and text. The cached comment is
                        // changed only after the service reports success.
                        await CommandWrapper.Wrapper(async () => await _commentService.ReplyComment(id, replyContent), async result =>
                        {
                            if (!result.Success)
                            {
                                Messenger.Default.Send(result.Reason, ConfigurationHelper.TokenExceptionHandler);
                                return;
                            }
                            await PagingViewModel.OperateCacheData((list) =>
                            {
                                // When no cached comment has this id, the delegate returns false
                                // and changes nothing.
                                StudentToMeCommentModel scm = list.FirstOrDefault(s => s.Id.Equals(id));
                                if (scm != null)
                                {
                                    scm.IsCanReply = false;
                                    // Replies longer than 10 characters are cut to their first 7
                                    // plus "...". A 12-character reply therefore shows as 10
                                    // characters, while a reply of exactly 10 characters is shown
                                    // whole.
                                    if (replyContent.Length > 10)
                                        scm.ShortReplyContent = replyContent.Substring(0, 7) + "...";
                                    else
                                        scm.ShortReplyContent = replyContent;
                                    // The full text is kept alongside the shortened one.
                                    scm.ReplyContent = replyContent;
                                    // The reply date is the local date at the moment of success,
                                    // formatted yyyy-MM-dd. It is not a value returned by the
                                    // service.
                                    scm.ReplyDate = DateTime.Now.ToString("yyyy-MM-dd");
                                    return true;
                                }
                                return false;
                            });
                        });
                    });
                    model.StudentToMeCommentModel = comment;
                    // Borders depend on position. With one comment, all four sides are 1.
                    // Otherwise the first comment has no bottom edge, the last has no top edge,
                    // and the rest have all four. For example, three comments give (1,1,1,0),
                    // (1,1,1,1) and (1,0,1,1).
                    if (_studentToMeComments.Count == 1)
                        model.PanelBorderThickness = new Thickness(1, 1, 1, 1);
                    else if (comment == _studentToMeComments[0])
                        model.PanelBorderThickness = new Thickness(1, 1, 1, 0);
                    else if (comment == _studentToMeComments[_studentToMeComments.Count - 1])
                        model.PanelBorderThickness = new Thickness(1, 0, 1, 1);
                    else
                        model.PanelBorderThickness = new Thickness(1, 1, 1, 1);
                    StudentToMeCommentPanelViewModels.Add(model);
                }
            }
        }
        #endregion
    }
}
