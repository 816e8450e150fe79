/*
 * Shows courseware records a page at a time, and lets the user filter them by name, delete one
 * record, or clear every record on the current page. InitPage builds a PagingViewModel with a
 * courseware paging strategy. Its callback keeps the records and total of each successful page
 * response. InitData then wraps each kept record in a panel view model whose delete command calls
 * the course service and then removes the record from the pager's cache. Searching replaces the
 * pager with a new one, rebuilds the panels and broadcasts a refresh through the default
 * Messenger.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices.Course;
using MiroVan.Model;
using MiroVan.Model.Course;
using MiroVan.ViewModel.UserControl;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.ViewModel.QuadeTia
{
    public class CourseWareManagerViewModel : ViewModelBase
    {

        public CourseWareManagerViewModel()
        {
            //初始化数据
            InitPage();
            // The search runs inside an async lambda, so the command returns before the new pager
            // and panels are ready.
            SearchCommand = new RelayCommand(async () => await SearchCommandAction());
            ClearCurrentPageCommand = new RelayCommand(ClearCurrentPageAction);
        }

        /// <summary>
        /// Resolved from the IoC container once, when the view model is created; every delete,
        /// single or whole page, goes through it.
        /// </summary>
        private readonly ICourseService _courseService = MiroVan.Infrastructure.DI.IocManager.Current.ResolveOptional<ICourseService>();
        /// <summary>
        /// Records of the page last delivered to the pager callback. InitData builds its panels
        /// from them, and clearing the page deletes exactly their ids.
        /// </summary>
        private System.Collections.Generic.List<CourseWareModel> _courseWareModels;
        /// <summary>
        /// 绑定的面板ViewModels列表
        /// </summary>
        public System.Collections.Generic.List<CourseWarePanelViewModel> CourseWarePanelViewModels { get; set; }

        private int _totalDataCount;

        private string _searchKeyWords;

        /// <summary>
        /// 分页控件
        /// </summary>
        public PagingViewModel<CourseWareModel> PagingViewModel { get; set; }

        /// <summary>
        /// 总共数据量
        /// </summary>
        public int TotalDataCount
        {
            get { return _totalDataCount; }
            set
            {
                _totalDataCount = value;
                RaisePropertyChanged(() => TotalDataCount);
            }
        }

        /// <summary>
        /// 搜索关键字
        /// </summary>
        public string SearchKeyWords
        {
            get { return _searchKeyWords; }
            set
            {
                _searchKeyWords = value;
                RaisePropertyChanged(() => SearchKeyWords);
            }
        }

        /// <summary>
        /// 搜索Command
        /// </summary>
        public ICommand SearchCommand { get; set; }
        public ICommand ClearCurrentPageCommand { get; set; }


        /// <summary>
        /// Waits for the pager to load at the given page size, then rebuilds the panel list from
        /// scratch. If no records were stored, the list stays empty.
        /// </summary>
        public async Task InitData(int currentPageSize)
        {
            await PagingViewModel.Init(currentPageSize);
            CourseWarePanelViewModels = new System.Collections.Generic.List<CourseWarePanelViewModel>();
            if (_courseWareModels != null && _courseWareModels.Count > 0)
            {
                foreach (var courseWareModel in _courseWareModels)
                {
                    CourseWarePanelViewModel courseWarePanelViewModel = new CourseWarePanelViewModel();
                    courseWarePanelViewModel.CourseWareModel = courseWareModel;

                    // Each panel's delete command sends only its own record id. On failure a
                    // tooltip message is sent and the cache is left untouched.
                    courseWarePanelViewModel.SetDelteCommand(async recordId =>
                    {
                        var result = await DeleteCourseWareAsync(new System.Collections.Generic.List<string> { recordId });

                        if (!result)
                        {
                            Messenger.Default.Send(new MessengerTransmissionModel()
                            {
                                ShowMessage = "删除失败，请重试!"
                            }, ConfigurationHelper.TokenWaterMarkTooltip);

                            return;
                        }

                        // Only the first cached record whose Id equals the deleted id is removed;
                        // the delegate returns false when nothing matched.
                        await PagingViewModel.OperateCacheData(list =>
                        {
                            CourseWareModel model = list.FirstOrDefault(s => s.Id.Equals(recordId));
                            if (model != null)
                            {
                                list.Remove(model);
                                return true;
                            }
                            return false;
                        });

                        Messenger.Default.Send(new MessengerTransmissionModel()
                        {
                            ShowMessage = "删除成功!"
                        }, ConfigurationHelper.TokenWaterMarkTooltip);
                    });

                    CourseWarePanelViewModels.Add(courseWarePanelViewModel);
                }
            }
        }

        private void InitPage(params System.Collections.Generic.KeyValuePair<string, string>[] paramList)
        {
            // The callback runs for each page response. A failed response leaves the previous
            // records and total in place. The key/value pairs go to the pager as given, for
            // example Name with the keyword from a search.
            PagingViewModel = new PagingViewModel<CourseWareModel>(new Services.PagingStrategy.CourseWarePaging(), ConfigurationHelper.RefreshCourseWareListToken, (Action<BllResponseDataModel<System.Collections.Generic.List<CourseWareModel>>>)(model =>
            {
                if (model.Success)
                {
                    _courseWareModels = model.Result;
                    TotalDataCount = PagingViewModel.PagingInfo.TotalDataCount;
                }
            }), paramList);
        }

        private async Task SearchCommandAction()
        {
            // The page size is read before the pager is discarded, so the new pager keeps the
            // current size; for example, 20 stays 20.
            int pageSize = this.PagingViewModel.PagingInfo.PageSize;

            this.PagingViewModel = null;

            // A null or empty keyword builds an unfiltered pager; otherwise a single Name pair is
            // passed.
            if (!string.IsNullOrEmpty(this.SearchKeyWords))
            {
                this.InitPage(new System.Collections.Generic.KeyValuePair<string, string>("Name", this.SearchKeyWords));
            }
            else
            {
                this.InitPage(null);
            }

            await this.InitData(pageSize);

            // Sent only after InitData has finished, so listeners refresh against the new pager
            // and panels.
            Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.RefreshCourseWareListAndPagingToken);
        }

        private void ClearCurrentPageAction()
        {
            // Nothing is deleted here. The popup is sent to the UI, and the deletion runs only
            // when the user confirms it.
            InformationPopupViewModel viewModel = new InformationPopupViewModel() { InfomationText = "确定本页数据？", IsOpen = true };

            viewModel.SetCommiteAction(async () =>
            {
                // Takes the ids of every record on the current page, so all of them are deleted in
                // one service call.
                var idList = _courseWareModels.Select(s => s.Id).ToList();
                var result = await DeleteCourseWareAsync(idList);

                if (!result)
                {
                    Messenger.Default.Send(new MessengerTransmissionModel()
                    {
                        ShowMessage = "删除失败，请重试!"
                    }, ConfigurationHelper.TokenWaterMarkTooltip);
                    return;
                }

                await this.PagingViewModel.OperateCacheData((list) =>
                {
                    // Entries are removed with the list's Remove, matching the stored record
                    // objects, not by Id as the single delete does.
                    foreach (var model in _courseWareModels)
                    {
                        list.Remove(model);
                    }
                    return true;
                });

                // The popup is closed only after a successful deletion; on failure it stays open.
                viewModel.IsOpen = false;

                Messenger.Default.Send(new MessengerTransmissionModel()
                {
                    ShowMessage = "清除成功!"
                }, ConfigurationHelper.TokenWaterMarkTooltip);
            });

            Messenger.Default.Send(new MessengerTransmissionModel() { TransmissionData = viewModel }, ConfigurationHelper.TokenDeletePopup);
        }


        /// <summary>
        /// 删除课件
        /// </summary>
        private async Task<bool> DeleteCourseWareAsync(System.Collections.Generic.List<string> idList)
        {
            // Starts false, so if the callback is never invoked the method reports failure.
            bool isSuccess = false;
            await CommandWrapper.Wrapper(() => _courseService.DeleteCourseWare(idList), (model) =>
             {
                 isSuccess = model.Success;
             });
            return isSuccess;
        }
    }
}
