/*
 * Caches items fetched through an IPagingService in one growing list and serves slices of it by
 * page number. Server pages are always requested 50 at a time, with the provider's own page
 * counter raised before each request in GetServiceDataAsync, which also records the total count
 * the service reports. GetPaingDataAsync loads the first server page on demand or when forced,
 * then keeps fetching until the list covers the requested page or holds the reported total.
 * RefreshDataAsync restarts from server page 1 and refetches until the list is as long as before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MiroVan.Model;

namespace MiroVan.IServices
{
    public class PagingDataProvider<T>
    {
        private readonly IPagingService _pagingService;
        private readonly PagingProviderInfo<T> _pagingProviderInfo;
        private readonly KeyValuePair<string, string>[] _otherParam;
        /// <summary>
        /// Stays null until the first successful load, so these two properties report nothing
        /// useful before that.
        /// </summary>
        public List<T> DataContent => _pagingProviderInfo.DataContent;

        public int DataTotalCount => _pagingProviderInfo.TotalDataCount;

        /// <summary>
        /// The same extra parameters are sent unchanged with every page request.
        /// </summary>
        public PagingDataProvider(IPagingService pagingService, params KeyValuePair<string, string>[] otherParam)
        {
            _pagingService = pagingService;
            _pagingProviderInfo = new PagingProviderInfo<T>
            {
                PageIndex = 0,
                PageSize = 50,
                TotalDataCount = 0,
                DataContent = null
            };
            _otherParam = otherParam;
        }

        public async Task<BllResponseDataModel<List<T>>> GetPaingDataAsync(int pageIndex, int pageSize, bool forceRefresh = false)
        {
            var pageInfoResult = new BllResponseDataModel<List<T>>();
            if (_pagingProviderInfo.DataContent == null || forceRefresh)
            {
                // Reset to 0 because GetServiceDataAsync increments before requesting, so the
                // reload starts at server page 1.
                _pagingProviderInfo.PageIndex = 0;
                var result = await GetServiceDataAsync(_otherParam);
                pageInfoResult.Success = result.Success;
                pageInfoResult.Reason = result.Reason;
                if (!result.Success)
                {
                    return pageInfoResult;
                }
                _pagingProviderInfo.DataContent = result.Result;
            }
            // Example: request page 2 of size 60 with 50 of 120 items cached; 120 > 50, fetch
            // server page 2 to reach 100; 120 > 100, fetch page 3 to reach 120; both tests then
            // fail.
            while (pageIndex * pageSize>_pagingProviderInfo.DataContent.Count && _pagingProviderInfo.DataContent.Count < DataTotalCount)
            {
                var result = await GetServiceDataAsync(_otherParam);
                pageInfoResult.Success = result.Success;
                pageInfoResult.Reason = result.Reason;
                if (!result.Success)
                {
                    return pageInfoResult;
                }
                if (result.Result.Count > 0)
                {
                    _pagingProviderInfo.DataContent.AddRange(result.Result);
                }
                else
                {
                    // An empty server page ends the loop even if the reported total is larger, so
                    // the loop cannot spin forever.
                    break;//无数据，直接跳出
                }
            }
            // Caller page numbers are 1-based: page 2 of size 60 skips 60 items and takes up to
            // 60; a short list yields fewer.
            pageInfoResult.Result = _pagingProviderInfo.DataContent.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList();
            pageInfoResult.Success = true;
            pageInfoResult.Reason = "数据抓取成功！";
            return pageInfoResult;
        }

        private async Task<BllResponseDataModel<List<T>>> GetServiceDataAsync(params KeyValuePair<string, string>[] otherParam)
        {
            var resultObject = new BllResponseDataModel<List<T>>();
            // Advances the cursor even when the request fails, so a retry asks for the next server
            // page.
            _pagingProviderInfo.PageIndex++;
            var result = await _pagingService.GetProviderPageingInfoAsync(_pagingProviderInfo.PageIndex, _pagingProviderInfo.PageSize, otherParam);
            resultObject.Success = result.Success;
            resultObject.Reason = result.Reason;
            if (result.Success)
            {
                var data = result.Result;
                resultObject.Result = JsonConvert.DeserializeObject<List<T>>((data.Item1).ToString());
                // The total is overwritten by every successful fetch and drives the loop condition
                // in GetPaingDataAsync.
                _pagingProviderInfo.TotalDataCount = result.Result.Item2;
            }
            return resultObject;
        }

        public async Task<BllResponseDataModel<object>> RefreshDataAsync()
        {
            // Nothing loaded yet: the next page request loads the data.
            if (_pagingProviderInfo.DataContent == null)
            {
                return new BllResponseDataModel<object> {Success = true, Reason = "操作成功！"};
            }
            // The old item count is the target length, so a refresh refetches as many server pages
            // as were loaded before.
            var currentPageCount = _pagingProviderInfo.DataContent.Count;
            _pagingProviderInfo.DataContent=new List<T>(currentPageCount);
            _pagingProviderInfo.PageIndex = 0;
            var pageInfoResult = new BllResponseDataModel<object> {Success = true, Reason = "操作成功！"};
            while (_pagingProviderInfo.DataContent.Count < currentPageCount)
            {
                var result = await GetServiceDataAsync(_otherParam);
                if (result.Success)
                {
                    // On an empty page or a failure the list keeps only the pages reloaded so far.
                    if (result.Result.Count == 0) break;
                    _pagingProviderInfo.DataContent.AddRange(result.Result);
                }
                else
                {
                    pageInfoResult.Success = false;
                    pageInfoResult.Reason = result.Reason;
                    break;
                }
            }
            return pageInfoResult;
        }
    }
}
