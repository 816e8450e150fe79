/*
 * Fetches one page of the students enrolled in a course from the remote API. The caller's filters
 * are extended with pageNo and pageSize. The returned records are mapped with AutoMapper into
 * StudentPanelItem objects. The page comes back as a JSON string with the server's total count; on
 * failure only Success and Reason are filled.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MiroVan.IServices;
using MiroVan.Model;
using MiroVan.Model.Student;
using MiroVan.Services.BllWrapper;
using MiroVan.ServiceModel.Course;

namespace MiroVan.Services.PagingStrategy
{
    public class CouseStudentManagerPagine:IPagingService
    {
        public async Task<BllResponseDataModel<Tuple<JToken, int>>> GetProviderPageingInfoAsync(int pageIndex, int pageSize, params KeyValuePair<string, string>[] paramArr)
        {
            List<KeyValuePair<string, string>> requestParams = new List<KeyValuePair<string, string>>();
            if (paramArr != null && paramArr.Length > 0)
            {
                requestParams.AddRange(paramArr);
            }
            // The paging keys are added after the caller's pairs, so both reach the request.
            requestParams.Add(new KeyValuePair<string, string>("pageNo", pageIndex.ToString()));
            requestParams.Add(new KeyValuePair<string, string>("pageSize", pageSize.ToString()));
            var responseModel = await BllWarpper.Wrapper<JToken, JToken>((o, model) => { model.Result = o; },
                CourseStudentLsitApiUrl, requestParams.ToArray());
            BllResponseDataModel<Tuple<JToken, int>> resultModel = new BllResponseDataModel<Tuple<JToken, int>>
            {
                Success = responseModel.Success,
                Reason = responseModel.Reason
            };
            if (responseModel.Success)
            {
                List<CourseStudentItemService> serviceModel =
                   responseModel.Result["records"].ToObject<List<CourseStudentItemService>>();
                // This uses AutoMapper's static Mapper, so a map from CourseStudentItemService to
                // StudentPanelItem must already be configured or the call throws.
                List<StudentPanelItem> studentPanelItems = Mapper.Map<List<StudentPanelItem>>(serviceModel);
                resultModel.Result = new Tuple<JToken, int>(JsonConvert.SerializeObject(studentPanelItems),Convert.ToInt32(responseModel.Result["total"]));
            }
            return resultModel;
        }


        private const string CourseStudentLsitApiUrl = "/api/v1.0/course/getStudentByCourseId";
    }
}
