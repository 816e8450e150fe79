/*
 * Fetches one page of the comments the current teacher has written for students. Unlike the other
 * paging strategies, it calls the raw Wrapper overload and parses the response body itself. It
 * reads success, reason, datas and total directly from that JSON. The items are mapped with
 * AutoMapper and returned as a JSON string alongside the total.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MiroVan.IServices;
using MiroVan.Model;
using MiroVan.Model.CommentManager;
using MiroVan.Services.BllWrapper;
using MiroVan.ServiceModel.Comment;

namespace MiroVan.Services.PagingStrategy
{
    public class MeToStudentCommentPaging:IPagingService
    {
        /// <summary>
        /// 获取老师布置的评语信息
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="paramArr"></param>
        /// <returns></returns>
        public async Task<BllResponseDataModel<Tuple<JToken, int>>> GetProviderPageingInfoAsync(int pageIndex, int pageSize, params KeyValuePair<string, string>[] paramArr)
        {
            List<KeyValuePair<string, string>> requestParams = new List<KeyValuePair<string, string>>();
            if (paramArr != null && paramArr.Length > 0)
            {
                requestParams.AddRange(paramArr);
            }
            // This endpoint takes the page number under the key page, not pageNo.
            requestParams.Add(new KeyValuePair<string, string>("page", pageIndex.ToString()));
            requestParams.Add(new KeyValuePair<string, string>("pageSize", pageSize.ToString()));
            BllResponseDataModel<Tuple<JToken, int>> resultModel=new BllResponseDataModel<Tuple<JToken, int>>();
            var responseModel =
                await BllWarpper.Wrapper(MeToStudentCommentApiUrl,
                    requestParams.ToArray());
            // The body must parse as a JSON object. success must be a boolean and reason must be
            // present, because both are read before any check.
            var jObj = JObject.Parse(responseModel.Result);
            resultModel.Success = (bool) jObj["success"];
            resultModel.Reason = jObj["reason"].ToString();
            if (resultModel.Success)
            {
                // In this response the list sits under datas, not records, and the static Mapper
                // needs a map from StudentCommentTeacherItemService to MeToStudentCommentModel.
                List<StudentCommentTeacherItemService> serviceModel = jObj["datas"].ToObject<List<StudentCommentTeacherItemService>>();
                List<MeToStudentCommentModel> meToStudentComments = Mapper.Map<List<MeToStudentCommentModel>>(serviceModel);
                resultModel.Result = new Tuple<JToken, int>(JsonConvert.SerializeObject(meToStudentComments),Convert.ToInt32(jObj["total"]));
            }
            return resultModel;
        }


        private const string MeToStudentCommentApiUrl = "/api/v1.0/comment/mines";
    }
}
