/*
 * Fetches one page of a teacher's courses and returns them as a JSON string of CourseListItem
 * objects with the total count. It also keeps CourseDetail copies of the same records in
 * CourseDetailCache. Parameter building and failure handling match the other paging strategies:
 * only on success are the result and the cache touched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MiroVan.IServices;
using MiroVan.Model;
using MiroVan.Model.Course;
using MiroVan.ServiceModel.Course;
using MiroVan.Services.BllWrapper;

namespace MiroVan.Services.PagingStrategy
{
    public class CouseItemPaging : IPagingService
    {
        private const string CourseLsitApiUrl = "/api/v1.0/course/teacherList";
        public async Task<BllResponseDataModel<Tuple<JToken, int>>> GetProviderPageingInfoAsync(int pageIndex, int pageSize, params KeyValuePair<string, string>[] paramArr)
        {
            var parames = new List<KeyValuePair<string, string>>();
            if (paramArr != null && paramArr.Any())
            {
                parames.AddRange(paramArr);
            }
            parames.Add(new KeyValuePair<string, string>("pageNo", pageIndex.ToString()));
            parames.Add(new KeyValuePair<string, string>("pageSize", pageSize.ToString()));
            var result = await BllWarpper.Wrapper<JToken, JToken>((o, model) => { model.Result = o; }, CourseLsitApiUrl, parames.ToArray(), false);
            var data = new BllResponseDataModel<Tuple<JToken, int>>()
            {
                Success = result.Success,
                Reason = result.Reason
            };
            if (result.Success)
            {
                // Both mappings start from the same service-level records, so the list and the
                // cache describe identical courses.
                var temp = result.Result["records"].ToObject<List<CourseListItemService>>();
                var temp1 = Mapper.Map<List<CourseListItem>>(temp);

                //给课程详情提供数据
                // A later page adds its courses to those of the earlier pages; the first page starts afresh.
                var details = Mapper.Map<List<CourseDetail>>(temp);
                // Example: page 1 with 10 records sets the cache to those 10, page 2 with 10 more
                // makes it 20, and requesting page 1 again resets it to 10.
                CourseDetailCache.CourseDetails = pageIndex == 1 || CourseDetailCache.CourseDetails == null ? details : CourseDetailCache.CourseDetails.Concat(details).ToList();

                //转化成需要的结果
                data.Result = new Tuple<JToken, int>(JsonConvert.SerializeObject(temp1), Convert.ToInt32(result.Result["total"]));
            }
            return data;
        }
    }
}
