using System.Collections.Generic;

namespace MiroVan.Model
{
    /// <summary>
    /// 分页信息类 
    /// </summary>
    public class PagingProviderInfo<T>
    {
        /// <summary>
        /// 当前页码
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 分页大小
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 总数据条数
        /// </summary>
        public int TotalDataCount { get; set; }

        /// <summary>
        /// 当前页数据内容
        /// </summary>
        public List<T> DataContent { get; set; }
    }
}
