/*
 * Generic paging controller: it keeps PagingInfo (page index, page size, total counts), loads
 * pages of T through a PagingDataProvider built from a paging service and extra key/value
 * parameters, and passes each response to a callback supplied by the owner. After navigation or a
 * reload it sends an empty messenger message on the owner's token so the view can redraw. Init
 * must be called first to set the page size and load the first page. Total counts change only
 * after a successful load, so the navigation limits always come from the last successful response.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices;
using MiroVan.Model;
using MiroVan.Model.Course;

namespace MiroVan.ViewModel.UserControl
{
    public class PagingViewModel<T> : ViewModelBase
    {
        public PagingInfo PagingInfo
        {
            get { return _pagingInfo; }
            set
            {
                _pagingInfo = value;
                RaisePropertyChanged(() => PagingInfo);
            }
        }

        public ICommand PagingCommand { get; set; }

        #region private

        private PagingInfo _pagingInfo;
        private readonly PagingDataProvider<T> _pagingProviderInfo;
        /// <summary>
        /// Messenger token used by RefreshUi to tell listeners that the paged data changed.
        /// </summary>
        private readonly string _whenPagingCommandActiveToken;
        /// <summary>
        /// Receives every response, successful or not.
        /// </summary>
        private readonly Action<BllResponseDataModel<List<T>>> _afterGetDataAction;

        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        public PagingViewModel(IPagingService pagingService, string whenPagingCommandActiveToken, Action<BllResponseDataModel<List<T>>> afertGetDataAction, params KeyValuePair<string, string>[] otherParam)
        {
            PagingInfo = new PagingInfo();
            _whenPagingCommandActiveToken = whenPagingCommandActiveToken;
            _pagingProviderInfo = new PagingDataProvider<T>(pagingService, otherParam);
            // The command parameter selects the navigation step handled by OnPageIndexChanged.
            PagingCommand = new RelayCommand<PagingType>(async type => await OnPageIndexChanged(type));
            _afterGetDataAction = afertGetDataAction;
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        private async Task GetData(bool forceRefreshData = false)
        {
            // Requests the current PageIndex and PageSize from the provider; forceRefreshData asks
            // it to fetch again even when the page number has not changed.
            await ViewModelHelper.CommandWrapper.Wrapper(() => _pagingProviderInfo.GetPaingDataAsync(PagingInfo.PageIndex, PagingInfo.PageSize, forceRefreshData),
                model =>
                {
                    if (model.Success)
                    {
                        PagingInfo.TotalDataCount = _pagingProviderInfo.DataTotalCount;
                        // Example: 45 items with PageSize 10 gives 4.5, rounded up to 5 pages; 0
                        // items gives 0 pages.
                        PagingInfo.TotalPageCount = (int)Math.Ceiling(_pagingProviderInfo.DataTotalCount / Convert.ToDouble(PagingInfo.PageSize));
                    }
                    _afterGetDataAction?.Invoke(model);
                });

        }

        /// <summary>
        /// 初始化数据，初始化时默认获取第一页的数据，初始化方法
        /// </summary>
        /// <param name="currentPageSize"></param>
        public async Task Init(int currentPageSize)
        {
            // Loads nothing if currentPageSize equals the PageSize that PagingInfo already has.
            await OnPageSizeChanged(currentPageSize);
        }

        /// <summary>
        /// 修改currentPageSize属性方法。
        /// </summary>
        public async Task OnPageSizeChanged(int currentPageSize)
        {
            // Clamps the index to at least 1; data is only fetched when the size actually changes.
            if (PagingInfo.PageIndex < 1) PagingInfo.PageIndex = 1;
            if (currentPageSize != PagingInfo.PageSize)
            {
                PagingInfo.PageSize = currentPageSize;
                await GetData();
            }
        }


        /// <summary>
        /// 到跳转页面改变时触发的方法
        /// </summary>
        /// <param name="type"></param>
        private async Task OnPageIndexChanged(PagingType type)
        {
            // Any other PagingType leaves the index unchanged and reloads the current page.
            switch (type)
            {
                case PagingType.Refresh:
                    PagingInfo.PageIndex = 1;
                    break;
                case PagingType.NextPage:
                    // Before any successful load TotalPageCount is 0, so this returns and nothing
                    // is loaded.
                    if (PagingInfo.PageIndex >= PagingInfo.TotalPageCount) return;
                    PagingInfo.PageIndex++;
                    break;
                case PagingType.BackPage:
                    if (PagingInfo.PageIndex <= 1) return;
                    PagingInfo.PageIndex--;
                    break;
                case PagingType.GotoLastPage:
                    // If TotalPageCount is still 0, the index becomes 0.
                    PagingInfo.PageIndex = PagingInfo.TotalPageCount;
                    break;
            }
            await GetData();

            // Listeners are notified only after the new page is loaded.
            RefreshUi();
        }

        private async Task RefreshDataAndUi()
        {
            await GetData();
            RefreshUi();
        }

        public void RefreshUi()
        {
            // The message carries no data and only serves as a signal.
            Messenger.Default.Send(new MessengerTransmissionModel(), _whenPagingCommandActiveToken);
        }

        /// <param name="pageIndex"></param>
        /// <param name="forceRefresh">如果为真的话，即使页码没有发生改变也会重新获取数据</param>
        public async Task RefreshUi(int pageIndex, bool forceRefresh = false)
        {
            // Pages above TotalPageCount are ignored; there is no lower bound check.
            if (pageIndex > PagingInfo.TotalPageCount) return;
            PagingInfo.PageIndex = pageIndex;
            await GetData(forceRefreshData: forceRefresh);
            RefreshUi();
        }

        public async Task OperateCacheData(Func<List<T>, bool> func)
        {
            // The function runs only on a non-empty cached page; returning true reloads and
            // redraws, while a null function or false changes nothing.
            if (_pagingProviderInfo.DataContent != null && _pagingProviderInfo.DataContent.Count > 0)
            {
                var result = func?.Invoke(_pagingProviderInfo.DataContent);
                if (result.HasValue && result.Value)
                {
                    await RefreshDataAndUi();
                }
            }
        }

        public async Task UpdateData()
        {
            // The provider reloads its data first, and only on success is the current page fetched
            // again and listeners notified.
            await ViewModelHelper.CommandWrapper.Wrapper(async () => await _pagingProviderInfo.RefreshDataAsync(),
                async model =>
                {
                    if (model.Success) await RefreshDataAndUi();
                });
        }
    }
}
