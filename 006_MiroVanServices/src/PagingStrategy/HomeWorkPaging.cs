/*
 * Fetches one page of a teacher's homework records and returns them as a JSON string of
 * HomeWorkModel objects with the server's total count. Caller filters go first, then pageNo and
 * pageSize; the wrapper's Success and Reason are copied through, and Result is filled only on
 * success.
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
    public class HomeWorkPaging : IPagingService
    {
        private const string HomeWorkListApiUrl = "/api/v1.0/courseWork/teacherList";
        public async Task<BllResponseDataModel<Tuple<JToken, int>>> GetProviderPageingInfoAsync(int pageIndex, int pageSize, params KeyValuePair<string, string>[] paramArr)
        {
            var parames = new List<KeyValuePair<string, string>>();
            if (paramArr != null && paramArr.Any())
            {
                parames.AddRange(paramArr);
            }
            parames.Add(new KeyValuePair<string, string>("pageNo", pageIndex.ToString()));
            parames.Add(new KeyValuePair<string, string>("pageSize", pageSize.ToString()));
            // The callback stores the raw response token, which is indexed below by records and
            // total.
            var result = await BllWarpper.Wrapper<JToken, JToken>((o, model) => { model.Result = o; }, HomeWorkListApiUrl, parames.ToArray(), false);
            var data = new BllResponseDataModel<Tuple<JToken, int>>()
            {
                Success = result.Success,
                Reason = result.Reason
            };
            if (result.Success)
            {
                // Result.Item1 is a JToken string value holding the serialized list, and Item2 is
                // the total parsed from the response's total field.
                var temp = Mapper.Map<List<HomeWorkModel>>(result.Result["records"].ToObject<List<HomeWorkItemService>>());
                data.Result = new Tuple<JToken, int>(JsonConvert.SerializeObject(temp), Convert.ToInt32(result.Result["total"]));
            }
            return data;
        }
    }
}
