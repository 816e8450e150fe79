/*
 * Declares the page fetch that PagingDataProvider relies on: a page's items as JSON plus the total
 * item count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using MiroVan.Model;

namespace MiroVan.IServices
{
    /// <summary>
    /// 需要为 IService 提供数据分页服务
    /// </summary>
    public interface IPagingService
    {
        /// <summary>
        /// PagingDataProvider passes 1-based page numbers here.
        /// </summary>
        Task<BllResponseDataModel<Tuple<JToken, int>>> GetProviderPageingInfoAsync(int pageIndex,int pageSize, params KeyValuePair<string,string>[] paramArr);
    }
}
