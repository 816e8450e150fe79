/*
 * Fetches one page of class-taking records for a course from the remote API and reshapes them for
 * display. GetProviderPageingInfoAsync adds the paging parameters to the caller's filters. It
 * reads the records array and the total count from the returned JSON and passes the records to
 * DataConvert. DataConvert builds a lesson description and a formatted end time for each record.
 * The page comes back as a JSON string together with the total.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MiroVan.IServices;
using MiroVan.Model;
using MiroVan.Model.Course;
using MiroVan.Services.BllWrapper;
using MiroVan.ServiceModel.Course;
namespace MiroVan.Services.PagingStrategy
{
    public class ClassRecordPaging:IPagingService
    {
        /// <summary>
        /// The caller's parameters come first and pageNo and pageSize are appended after them.
        /// pageIndex is sent unchanged, so its base is whatever the endpoint expects.
        /// </summary>
        public async Task<BllResponseDataModel<Tuple<JToken, int>>> GetProviderPageingInfoAsync(int pageIndex,int pageSize, params KeyValuePair<string, string>[] paramArr)
        {
            List<KeyValuePair<string, string>> requestParams = new List<KeyValuePair<string, string>>();
            if (paramArr != null && paramArr.Length > 0)
            {
                requestParams.AddRange(paramArr);
            }
            requestParams.Add(new KeyValuePair<string, string>("pageNo", pageIndex.ToString()));
            requestParams.Add(new KeyValuePair<string, string>("pageSize", pageSize.ToString()));
            var responseModel = await BllWarpper.Wrapper<JToken, JToken>((o, model) => { model.Result = o; },
                ClassRecordApiUrl, requestParams.ToArray());
            // Success and Reason are copied whatever the outcome; Result stays unset when the call
            // fails.
            BllResponseDataModel<Tuple<JToken, int>> resultModel = new BllResponseDataModel<Tuple<JToken, int>>
            {
                Success = responseModel.Success,
                Reason = responseModel.Reason
            };
            if (responseModel.Success)
            {
                List<CourseRecordModelService> serviceList = responseModel.Result["records"].ToObject<List<CourseRecordModelService>>();
                List<ClassRecordModel> dataModel = DataConvert(serviceList);
                // The converted records are serialized to a JSON string and wrapped as a JToken.
                // total is the server's overall record count, not the size of this page.
                resultModel.Result = new Tuple<JToken, int>(JsonConvert.SerializeObject(dataModel),Convert.ToInt32(responseModel.Result["total"]));
            }
           
            return resultModel;
        }

        /// <summary>
        /// 数据转换
        /// </summary>
        /// <param name="recordModelServices"></param>
        /// <returns></returns>
        private List<ClassRecordModel> DataConvert(List<CourseRecordModelService> recordModelServices)
        {
            List<ClassRecordModel> resultList=new List<ClassRecordModel>();
            foreach (var recordModel in recordModelServices)
            {
                // Each record stands for a pair of lessons. courseTimeIndex 3 gives index 6, so
                // previous is "05" and last is "06"; courseTimeIndex 5 gives "09" and "10". Single
                // digits get a leading zero.
                int index = recordModel.courseTimeIndex*2;
                ClassRecordModel tmpModel=new ClassRecordModel();
                string previous =  (index - 1) < 10 ? $"0{(index - 1)}" : (index-1).ToString();
                string last = index < 10 ? $"0{index}" :index.ToString();
                tmpModel.Content = $"完成第{previous}、{last}节课";
                // The end time is formatted as year/month/day followed by 24-hour hour:minute.
                tmpModel.RecordTime = recordModel.endTime.ToString("yyyy/MM/dd HH:mm");
                tmpModel.CourseId = recordModel.courseId;
                tmpModel.TakeClassLogId = recordModel.id;
                tmpModel.CourseIndex = recordModel.courseTimeIndex;
                resultList.Add(tmpModel);
            }
            return resultList;
        }

        

        private const string ClassRecordApiUrl = "/api/v1.0/takeClass/getPageByCourseId";
    }
}
