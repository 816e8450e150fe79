/*
 * Pages through files whose download has completed, read locally through FileDownLoadCore rather
 * than from the server. Optional FileName filters are applied first, and the filtered count
 * becomes the total. The list is then sorted newest first and cut to the requested page, and the
 * result always reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MiroVan.CommonHelper.FileOperator.FilDownLoad;
using MiroVan.IServices;
using MiroVan.Model;


namespace MiroVan.Services.PagingStrategy
{
    public class DownLoadedPaging : IPagingService
    {
        public async Task<BllResponseDataModel<Tuple<JToken, int>>> GetProviderPageingInfoAsync(int pageIndex, int pageSize, params KeyValuePair<string, string>[] paramArr)
        {
            FileDownLoadCore fileDownLoadCore = await FileDownLoadCore.GetCurrentAsyncs();
            List<FileDownLoadProperty> items = await fileDownLoadCore.GetJsonFileItemCompletedAsync();
            if (paramArr != null && paramArr.Length > 0)
            {
                foreach (var item in paramArr)
                {
                    // The key is matched case-insensitively, but the name test is a case-sensitive
                    // substring match on trimmed text. Several FileName pairs narrow the list in
                    // turn.
                    if (item.Key.Equals("FileName", StringComparison.OrdinalIgnoreCase))
                        items = items.Where(s => s.FileName.Trim().Contains(item.Value.Trim())).ToList();
                }
            }
            // The count is taken before paging, so the total covers every match rather than just
            // this page.
            int count = items.Count;
            // pageIndex is 1-based: page 2 with size 10 skips 10 items and takes the next 10.
            items=items.OrderByDescending(s => s.FileDownLoadTime).Skip((pageIndex - 1)*pageSize).Take(pageSize)
                .ToList();
            return await Task.FromResult(new BllResponseDataModel<Tuple<JToken, int>>
            {
                Success = true,
                Reason = "数据获取成功！",
                Result = new Tuple<JToken, int>(JsonConvert.SerializeObject(items), count)
            });

        }
    }
}
