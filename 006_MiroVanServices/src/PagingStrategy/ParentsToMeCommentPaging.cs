/*
 * Fetches one page of comments from the to-me comment endpoint with targetType 2 and returns them
 * as a JSON string of StudentToMeCommentModel objects with the total count. Unlike the list
 * strategies, it sends page rather than pageNo. It also takes the raw response text from the
 * wrapper and reads success, reason, datas and total from the parsed body itself.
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
using MiroVan.Model.CommentManager;
using MiroVan.ServiceModel.Comment;
using MiroVan.Services.BllWrapper;

namespace MiroVan.Services.PagingStrategy
{
    public class ParentsToMeCommentPaging : IPagingService
    {
        private const string ParentToMeCommentApiUrl = "/api/v1.0/comment/toMines";
        public async Task<BllResponseDataModel<Tuple<JToken, int>>> GetProviderPageingInfoAsync(int pageIndex, int pageSize, params KeyValuePair<string, string>[] paramArr)
        {
            var parames = new List<KeyValuePair<string, string>>();
            if (paramArr != null && paramArr.Any())
            {
                parames.AddRange(paramArr);
            }
            parames.Add(new KeyValuePair<string, string>("page", pageIndex.ToString()));
            parames.Add(new KeyValuePair<string, string>("pageSize", pageSize.ToString()));
            parames.Add(new KeyValuePair<string, string>("targetType", "2"));
            var result = await BllWarpper.Wrapper(ParentToMeCommentApiUrl, parames.ToArray());
            var data = new BllResponseDataModel<Tuple<JToken, int>>();
            JObject jo = JObject.Parse(result.Result);
            // Success and reason come from the body, not from the wrapper's own result, and both
            // keys must be present because the cast and ToString run on them whatever the outcome.
            data.Success = (bool)jo["success"];
            data.Reason = jo["reason"].ToString();
            if (data.Success)
            {
                var temp =
                    Mapper.Map<List<StudentToMeCommentModel>>(
                        jo["datas"].ToObject<List<StudentCommentTeacherItemService>>());
                data.Result = new Tuple<JToken, int>(JsonConvert.SerializeObject(temp),
                    Convert.ToInt32(jo["total"]));
            }

            return data;
        }
    }
}
