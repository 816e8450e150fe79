/*
 * Builds a page of "student to me" comment panels and wires each panel's reply and delete-reply
 * actions to the comment service. The constructor resolves ICommentService and creates a
 * PagingViewModel whose callback stores each successfully loaded page in _studentToMeComments.
 * InitData awaits the paging load, then wraps every stored comment in a
 * StudentToMeCommentPanelViewModel and picks a border from the comment's position in the page.
 * After a successful reply or delete, the matching cached comment is updated through
 * OperateCacheData. Failure reasons are sent through Messenger on the exception handler token.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Infrastructure.DI;
using MiroVan.IServices.Comment;
using MiroVan.Model.CommentManager;
using MiroVan.Services.PagingStrategy;
using MiroVan.ViewModel.UserControl;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.ViewModel.CommentManager
{
    /// <summary>
    /// 学生互动评论
    /// </summary>
    public class StudentToMeCommentViewModel : ViewModelBase
    {
        #region 变量
        /// <summary>
        /// Used by both panel callbacks for the ReplyComment and DeleteReplyComment calls.
        /// </summary>
        private ICommentService _commentService;
        #endregion

        #region 属性

        /// <summary>
        /// Rebuilt from scratch on every InitData call, with one panel per comment in the current
        /// page.
        /// </summary>
        public List<StudentToMeCommentPanelViewModel> StudentToMeCommentPanelViewModels { get; set; }

        public PagingViewModel<StudentToMeCommentModel> PagingViewModel { get; set; }

        /// <summary>
        /// Filled only by the paging callback in InitPage, and read by InitData after the page has
        /// loaded.
        /// </summary>
        private List<StudentToMeCommentModel> _studentToMeComments { get; set; }
        #endregion

        #region 构造函数


        #endregion
        public StudentToMeCommentViewModel()
        {
            _commentService = IocManager.Current.ResolveOptional<ICommentService>();
            // Must run here so PagingViewModel exists before InitData is called; with no arguments
            // paramList is empty.
            InitPage();
        }
        /// <summary>
        /// 初始化分页组件
        /// </summary>
        /// <param name="paramList"></param>
        private void InitPage(params KeyValuePair<string, string>[] paramList)
        {
            //分页组件
            this.PagingViewModel = new PagingViewModel<StudentToMeCommentModel>(new StudentToMeCommentPaging(), ConfigurationHelper.RefreshListToken, model =>
            {
                // On a failed load the field keeps its previous value, which is null before the
                // first successful load, so InitData then builds no panels.
                if (model.Success)
                {
                    //通过 分页组件 获取缓存数据
                    _studentToMeComments = model.Result;
                }
            }, paramList);
        }

        /// <summary>
        /// 初始化视图数据
        /// </summary>
        /// <param name="currentPageSize"></param>
        /// <returns></returns>
        public async Task InitData(int currentPageSize)
        {
            // The panel list is built only after this await, so it reflects whatever the paging
            // callback stored during the load.
            await this.PagingViewModel.Init(currentPageSize);

            StudentToMeCommentPanelViewModels = new List<StudentToMeCommentPanelViewModel>();

            if (_studentToMeComments != null)
            {
                foreach (var studentToMeCommentModel in _studentToMeComments)
                {
                    // The first delegate deletes a reply by comment Id, and the second posts reply
                    // text for a comment Id.
                    var studentToMeCommentPanelViewModel = new StudentToMeCommentPanelViewModel(async replyId =>
                        {
                            // The first lambda makes the service call and returns its result
                            // model, and the second lambda acts on that model's Success and
                            // Reason.
                            await CommandWrapper.Wrapper(async () =>
                                {
                                    var model = await _commentService.DeleteReplyComment(replyId);
                                    return model;
                                }
                                , async model =>
                                    {
                                        if (model.Success)
                                        {
                                            await this.PagingViewModel.OperateCacheData(data =>
                                                            {
                                                                // The cached comment whose Id equals replyId is the
                                                                // one that becomes replyable again.
                                                                var commentModel = data.FirstOrDefault(s => s.Id.Equals(replyId));
                                                                if (commentModel != null)
                                                                {
                                                                    commentModel.IsCanReply = true;
                                                                    // The cache callback returns true only when a
                                                                    // matching comment was found and changed.
                                                                    return true;
                                                                }
                                                                else
                                                                {
                                                                    return false;
                                                                }
                                                            });
                                            // Only a successful delete shows this tooltip; the
                                            // reply path shows none.
                                            Messenger.Default.Send<MessengerTransmissionModel>(new MessengerTransmissionModel { ShowMessage = "删除成功!" }
                                            , ConfigurationHelper.TokenWaterMarkTooltip);
                                        }
                                        else
                                        {
                                            // A failed delete leaves the cache unchanged and sends
                                            // the reason text to the exception handler.
                                            Messenger.Default.Send<string>(model.Reason, ConfigurationHelper.TokenExceptionHandler);
                                        }
                                    });
                        }, async (id, replyContent) =>
                              {
                                  await CommandWrapper.Wrapper(async () =>
                                          {
                                              var model = await _commentService.ReplyComment(id, replyContent);
                                              return model;
                                          },
                                          async model =>
                                          {
                                              if (model.Success)
                                              {
                                                  await this.PagingViewModel.OperateCacheData(list =>
                                                                  {
                                                                      var commentModel = list.FirstOrDefault(s => s.Id.Equals(id));
                                                                      if (commentModel != null)
                                                                      {
                                                                          commentModel.IsCanReply = false;
                                                                          // Replies longer than 10 characters become their
                                                                          // first 7 characters plus "...", which is 10 in all:
                                                                          // a 12-character reply gives 7 characters and "...",
                                                                          // while a 10-character reply stays whole.
                                                                          // replyContent must not be null, because its Length
                                                                          // is read.
                                                                          commentModel.ShortReplyContent = replyContent.Length > 10 ? replyContent.Substring(0, 7) + "..." : replyContent;
                                                                          commentModel.ReplyContent = replyContent;
                                                                          // Uses the local date in yyyy-MM-dd form rather than
                                                                          // a date returned by the service.
                                                                          commentModel.ReplyDate = DateTime.Now.ToString("yyyy-MM-dd");
                                                                          return true;
                                                                      }
                                                                      else
                                                                      {
                                                                          return false;
                                                                      }
                                                                  });

                                              }
                                              else
                                              {
                                                  Messenger.Default.Send<string>(model.Reason, ConfigurationHelper.TokenExceptionHandler);
                                              }
                                          });
                              });
                    studentToMeCommentPanelViewModel.StudentToMeCommentModel = studentToMeCommentModel;

                    // Thickness takes left, top, right and bottom. A single comment gets a full
                    // border, the first of several drops its bottom edge, the last drops its top
                    // edge, and middle comments get all four edges. With two comments, neither
                    // edge between them is drawn.
                    if (_studentToMeComments.Count == 1)
                    {
                        studentToMeCommentPanelViewModel.PanelBorderThickness = new Thickness(1, 1, 1, 1);
                    }
                    else if (studentToMeCommentModel == _studentToMeComments[0])
                    {
                        studentToMeCommentPanelViewModel.PanelBorderThickness = new Thickness(1, 1, 1, 0);
                    }
                    else if (studentToMeCommentModel == _studentToMeComments[_studentToMeComments.Count - 1])
                    {
                        studentToMeCommentPanelViewModel.PanelBorderThickness = new Thickness(1, 0, 1, 1);
                    }
                    else
                    {
                        studentToMeCommentPanelViewModel.PanelBorderThickness = new Thickness(1, 1, 1, 1);
                    }
                    StudentToMeCommentPanelViewModels.Add(studentToMeCommentPanelViewModel);
                }
            }
        }
    }
}
