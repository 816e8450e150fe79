/*
 * Builds panel view models for a paged list of comments the current user wrote to students, and
 * deletes one of them on request. The constructor resolves the comment service and creates a
 * paging view model whose callback stores each successful page's results in a private list.
 * InitData must be awaited before the panels are read: it awaits the paging initialisation, then
 * turns whatever list the callback last stored into one panel per comment, each with a delete
 * callback and a border. A delete calls the service, then either removes the comment from the
 * paging cache and shows a tooltip, or sends the failure reason to the exception handler.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices;
using MiroVan.IServices.Comment;
using MiroVan.Model;
using MiroVan.Model.CommentManager;
using MiroVan.Services;
using MiroVan.Services.PagingStrategy;
using MiroVan.ViewModel.ViewModelHelper;
using MiroVan.ViewModel.UserControl;
using MiroVan.Infrastructure.DI;

namespace MiroVan.ViewModel.CommentManager
{
    public class MeToStudentCommentViewModel : ViewModelBase
    {
        private ICommentService _commentService;

        #region Properties
        public List<MeToStudentCommentPanelViewModel> MeToStudentCommentPanelViewModels { get; set; }
        public PagingViewModel<MeToStudentCommentModel> PagingViewModel { get; set; }
        /// <summary>
        /// Set only by the paging callback on a successful result, so a failed page leaves the
        /// previous list in place, and it stays null until some page succeeds.
        /// </summary>
        List<MeToStudentCommentModel> _meToStudentCommentModels { get; set; }
        #endregion

        #region Constructors
        public MeToStudentCommentViewModel()
        {
            _commentService = IocManager.Current.ResolveOptional<ICommentService>("");
            InitPage();
        }
        #endregion

        #region Private Methods
        private void InitPage(params KeyValuePair<string, string>[] paramList)
        {
            // paramList is handed on to the paging view model unchanged; the constructor calls
            // this with no parameters.
            PagingViewModel = new PagingViewModel<MeToStudentCommentModel>(new MeToStudentCommentPaging(), ConfigurationHelper.RefreshListToken, (model) =>
            {
                if (model.Success)
                    _meToStudentCommentModels = model.Result;
            }, paramList);
        }
        #endregion
        #region Public Methods
        public async Task InitData(int currentPageSize)
        {
            await PagingViewModel.Init(currentPageSize);
            // A new list replaces the old one on every call, so panels from an earlier page are
            // dropped even when no comments are stored.
            MeToStudentCommentPanelViewModels = new List<MeToStudentCommentPanelViewModel>();
            if (_meToStudentCommentModels != null)
            {
                foreach (var comment in _meToStudentCommentModels)
                {
                    MeToStudentCommentPanelViewModel model = new MeToStudentCommentPanelViewModel(async (commentId) =>
                    {
                        await CommandWrapper.Wrapper<object>(async () =>
                        {
                            // The service result is cast to this concrete task type, so any other
                            // runtime type throws InvalidCastException here.
                            BllResponseDataModel<object> result = await (Task<BllResponseDataModel<object>>)_commentService.DeleteComment(commentId);
                            return result;
                        }, async (response) =>
                        {
                            if (response.Success)
                            {
                                // The delegate removes the first cached comment whose Id equals
                                // commentId and returns true, or returns false when none matches,
                                // for example when it was already removed.
                                await PagingViewModel.OperateCacheData((date) =>
                                {
                                    MeToStudentCommentModel scm = date.FirstOrDefault(s => s.Id.Equals(commentId));
                                    if (scm != null)
                                    {
                                        date.Remove(scm);
                                        return true;
                                    }
                                    return false;
                                });
                                // The tooltip is sent only after the cache step has finished.
                                Messenger.Default.Send(new MessengerTransmissionModel() { ShowMessage = "删除成功!" }, ConfigurationHelper.TokenWaterMarkTooltip);
                            }
                            else
                                Messenger.Default.Send<string>(response.Reason, ConfigurationHelper.TokenExceptionHandler);
                        }, "", "", "");
                    });
                    model.MeToStudentCommentModel = comment;
                    // Borders depend on position. With one comment, all four sides are 1.
                    // Otherwise the first comment has no bottom edge, the last has no top edge,
                    // and the rest have all four. For example, three comments give (1,1,1,0),
                    // (1,1,1,1) and (1,0,1,1).
                    if (_meToStudentCommentModels.Count == 1)
                        model.PanelBorderThickness = new Thickness(1, 1, 1, 1);
                    else if (comment == _meToStudentCommentModels[0])
                        model.PanelBorderThickness = new Thickness(1, 1, 1, 0);
                    else if (comment == _meToStudentCommentModels[_meToStudentCommentModels.Count - 1])
                        model.PanelBorderThickness = new Thickness(1, 0, 1, 1);
                    else
                        model.PanelBorderThickness = new Thickness(1, 1, 1, 1);
                    MeToStudentCommentPanelViewModels.Add(model);
                }
            }
        }
        #endregion
    }
}
