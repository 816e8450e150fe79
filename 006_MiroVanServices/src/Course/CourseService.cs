/*
 * Implements the course operations against the remote API: listing a course's students, commenting
 * on students and teachers, uploading and deleting course ware and homework, and fetching the
 * sessions around a course. Every method builds string key/value pairs from its arguments and
 * awaits BllWarpper.Wrapper with an endpoint path. Most pass a null callback and return the
 * wrapper's response as is. The student list and the neighbouring-sessions query supply a callback
 * that stores the payload, and both turn service-side types into display models through the static
 * AutoMapper Mapper. That mapping configuration must be registered before either of those two is
 * called.
 */
using AutoMapper;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using MiroVan.IServices.Course;
using MiroVan.Model;
using MiroVan.Model.Course;
using MiroVan.Model.Student;
using MiroVan.Services.BllWrapper;
using MiroVan.ServiceModel.Course;
using MiroVan.Services.Comment;

namespace MiroVan.Services.Course
{
    /// <summary>
    /// 课程服务接口实现
    /// </summary>
    public class CourseService : ICourseService
    {
        /// <summary>
        /// 获取学员列表接口地址
        /// </summary>
        private const string GetStudentByCourseIdApiUrl = "/api/v1.0/course/getStudentByCourseId";
        /// <summary>
        /// 给学员点评接口地址
        /// </summary>
        private const string CommentStudentApiUrl = "/api/v1.0/comment/student/publish";
        /// <summary>
        /// 根据id删除课件接口地址
        /// </summary>
        private const string DeleteCourseWareApiUrl = "/api/v1.0/courseWare/delete";
        /// <summary>
        /// 课程课件上传地址
        /// </summary>
        private const string UploadOrUpdateCourseWareApiUrl = "/api/v1.0/courseWare/saveOrUpdate";
        /// <summary>
        /// 课程课件批量上传接口地址
        /// </summary>
        private const string UploadCourseWareBatchApiUrl = "/api/v1.0/courseWare/saveBatch";
        /// <summary>
        /// 课程作业上传地址
        /// </summary>
        private const string UploadOrUpdateHomeworkApiUrl = "/api/v1.0/courseWork/insertOrUpdateCourseWork";
        /// <summary>
        /// 删除课件接口地址
        /// </summary>
        private const string DeleteCorseWareApiUrl = "/api/v1.0/courseWare/delete";
        /// <summary>
        /// 删除课程作业接口地址
        /// </summary>
        private const string DeleteHomeWorkApiUrl = "/api/v1.0/courseWork/deleteById";
        /// <summary>
        /// 获取上课课程以及当前挨着的课程地址
        /// </summary>
        private const string GetCourseItemListApiUrl = "/api/v1.0/takeClass/getByCourseId";
        /// <summary>
        /// 学生给课程老师点评接口地址
        /// </summary>
        private const string StudentCommentTeacherApiUrl = "/api/v1.0/comment/teacher/publish";
        /// <summary>
        /// 获取与课程关联的学员
        /// </summary>
        /// <param name="courseId"></param>
        /// <returns></returns>
        public async Task<BllResponseDataModel<List<StudentPanelItem>>> GetStudentByCourseId(string courseId)
        {
            KeyValuePair<string, string>[] pairs = { new KeyValuePair<string, string>("courseId", courseId) };
            // The callback stores the raw JSON payload as the result so the "records" array can be
            // read from it below. The wrapper is typed on JToken because the student list sits
            // inside a larger object rather than at the payload root.
            BllResponseDataModel<JToken> response = await BllWarpper.Wrapper<JToken, JToken>(
                (o, model) =>
                {
                    //成功之后的设置属性值
                    model.Result = o;
                }, GetStudentByCourseIdApiUrl, pairs);
            // Success and Reason are copied whether or not the call succeeded, so callers see the
            // failure reason. Result is only filled on success below and is otherwise left unset.
            BllResponseDataModel<List<StudentPanelItem>> student = new BllResponseDataModel<List<StudentPanelItem>>
            {
                Success = response.Success,
                Reason = response.Reason
            };
            if (response.Success)
            {
                // Expects the payload to be an object whose "records" property is an array of
                // student entries. These are deserialized as CourseStudentItemService and then
                // mapped to StudentPanelItem. A successful payload without "records" throws here
                // instead of producing a failed response.
                var students = Mapper.Map<List<StudentPanelItem>>(response.Result["records"].ToObject<List<CourseStudentItemService>>());
                student.Result = students;
            }
            return student;

        }

        /// <summary>
        /// 对学员进行点评
        /// </summary>
        /// <param name="courseId"></param>
        /// <param name="studentId"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public async Task<BllResponseDataModel<object>> CommentStudent(string courseId, string studentId, string content)
        {
            // Publishes one comment for one student in one course. To reach several students at
            // once, CommentService.MutilCommentStudent sends a comma-joined id list to a batch
            // endpoint instead.
            KeyValuePair<string, string>[] pairs =
            {
                new KeyValuePair<string, string>("courseId", courseId),
                new KeyValuePair<string, string>("studentId", studentId),
                new KeyValuePair<string, string>("content", content)
            };
            BllResponseDataModel<JToken> response = await BllWarpper.Wrapper<JToken, JToken>(null, CommentStudentApiUrl, pairs);
            return response;
        }

        /// <summary>
        /// 根据课件id删除课件
        /// </summary>
        /// <param name="ids">多个用逗号隔开</param>
        /// <returns></returns>
        public async Task<BllResponseDataModel<object>> DeleteCourseWareById(string ids)
        {
            // ids is sent unchanged, so several course ware ids must already be joined with commas
            // by the caller. DeleteCourseWare below posts to the same path but builds this string
            // from a list.
            KeyValuePair<string, string>[] pairs =
            {
                new KeyValuePair<string, string>("ids", ids)
            };
            BllResponseDataModel<JToken> response = await BllWarpper.Wrapper<JToken, JToken>(null, DeleteCourseWareApiUrl, pairs);
            return response;
        }

        /// <summary>
        /// 上传单个课程课件
        /// </summary>
        /// <param name="courseId">课程id</param>
        /// <param name="takeClassLogId">子课程id</param>
        /// <param name="title">课件名称</param>
        /// <param name="uploadFileUrl">课件Url</param>
        /// <param name="courseTimeIndex">课程序号</param>
        /// <returns></returns>
        public async Task<BllResponseDataModel<object>> UploadCourseWare(string courseId, string takeClassLogId, string title, string uploadFileUrl, int courseTimeIndex)
        {
            // The file address goes under the key "url" here, while UploadHomeWork sends its file
            // address as "uploadFileUrl", so the two key sets are not interchangeable.
            // courseTimeIndex is sent as its decimal text, e.g. 3 becomes "3".
            KeyValuePair<string, string>[] pairs =
            {
                new KeyValuePair<string, string>("courseId", courseId),
                new KeyValuePair<string, string>("takeClassLogId", takeClassLogId),
                new KeyValuePair<string, string>("title", title),
                new KeyValuePair<string, string>("url", uploadFileUrl),
                new KeyValuePair<string, string>("courseTimeIndex", courseTimeIndex.ToString() )
            };
            BllResponseDataModel<JToken> response = await BllWarpper.Wrapper<JToken, JToken>(null, UploadOrUpdateCourseWareApiUrl, pairs);
            return response;
        }

        /// <summary>
        /// 上传课程课件(批量)
        /// </summary>
        /// <param name="courseWareInfo">包含courseId, takeClassLogId, title, url, courseTimeIndex的JSON 字符串列表</param>
        /// <returns></returns>
        public async Task<BllResponseDataModel<object>> UploadCourseWareBatch(string courseWareInfo)
        {
            // The whole batch is sent as one pre-serialized JSON string under "courseWareInfo".
            // Nothing here parses or checks it, so the caller must form each entry's courseId,
            // takeClassLogId, title, url and courseTimeIndex.
            KeyValuePair<string, string>[] pairs = { new KeyValuePair<string, string>("courseWareInfo", courseWareInfo) };
            BllResponseDataModel<JToken> response = await BllWarpper.Wrapper<JToken, JToken>(null, UploadCourseWareBatchApiUrl, pairs);
            return response;
        }

        /// <summary>
        /// 上传单个课程作业
        /// </summary>
        /// <param name="courseId">课程id</param>
        /// <param name="takeClassLogId">子课程id</param>
        /// <param name="title">单个课程的名称</param>
        /// <param name="detail">课程作业的详情说明</param>
        /// <param name="uploadFileUrl">课件Url</param>
        /// <param name="courseTimeIndex">课程序号</param>
        /// <returns></returns>
        public async Task<BllResponseDataModel<object>> UploadHomeWork(string courseId, string takeClassLogId, string title, string detail, string uploadFileUrl, int courseTimeIndex)
        {
            // Sends the same course, session, title and index fields as UploadCourseWare, plus
            // detail. The file address is keyed as "uploadFileUrl" rather than "url".
            KeyValuePair<string, string>[] pairs =
            {
                new KeyValuePair<string, string>("courseId", courseId),
                new KeyValuePair<string, string>("takeClassLogId", takeClassLogId),
                new KeyValuePair<string, string>("title", title),
                new KeyValuePair<string, string>("uploadFileUrl", uploadFileUrl),
                new KeyValuePair<string, string>("courseTimeIndex", courseTimeIndex.ToString() ),
                new KeyValuePair<string, string>("detail", detail)
            };
            BllResponseDataModel<JToken> response = await BllWarpper.Wrapper<JToken, JToken>(null, UploadOrUpdateHomeworkApiUrl, pairs);
            return response;
        }

        /// <summary>
        /// 删除课程课件
        /// </summary>
        /// <param name="courseWareIdList">课件id</param>
        /// <returns></returns>
        public async Task<BllResponseDataModel<object>> DeleteCourseWare(List<string> courseWareIdList)
        {
            // The list is joined with commas, e.g. ["w1","w2"] becomes "w1,w2". An empty list
            // sends an empty string, and a null list makes string.Join throw ArgumentNullException
            // before any request is made.
            KeyValuePair<string, string>[] pairs =
            {
                new KeyValuePair<string, string>("ids", string.Join(",", courseWareIdList))
            };
            var response = await BllWarpper.Wrapper<JToken, JToken>(null, DeleteCorseWareApiUrl, pairs);
            return response;
        }
        /// <summary>
        /// 删除课程作业
        /// </summary>
        /// <param name="homeWorkIdList">作业id</param>
        /// <returns></returns>
        public async Task<BllResponseDataModel<object>> DeleteHomeWork(List<string> homeWorkIdList)
        {
            // Ids are joined the same way as in DeleteCourseWare but posted to the homework delete
            // endpoint.
            KeyValuePair<string, string>[] pairs =
            {
                new KeyValuePair<string, string>("ids", string.Join(",", homeWorkIdList))
            };
            var response = await BllWarpper.Wrapper<JToken, JToken>(null, DeleteHomeWorkApiUrl, pairs);
            return response;
        }

        /// <summary>
        /// 获取上课课程以及当前挨着的课程
        /// </summary>
        /// <param name="courseId">当前课程id</param>
        /// <param name="status">0代表查询之前和当前这两个课程，1代表查询当前和之后这两个课程，2代表查询当前前后的这3个课程
        /// 操作这里 不做选择的话默认为当前前后这三个</param>
        /// <returns></returns>
        public async Task<BllResponseDataModel<List<CourseItem>>> GetCourseIteList(string courseId, CourseStatus status)
        {
            // status is sent as two integers joined by a comma: the chosen CourseStatus value
            // followed by the value of CourseStatus.Present. Present's value is therefore part of
            // every request, and passing Present itself sends the same integer twice.
            KeyValuePair<string, string>[] pairs =
            {
                new KeyValuePair<string, string>("courseId", courseId),
                new KeyValuePair<string, string>("status", $"{Convert.ToInt32(status)},{Convert.ToInt32(CourseStatus.Present)}"),
            };
            // The first type argument is what the callback receives and the second is the
            // response's result type. The callback converts one list into the other with the
            // static Mapper, so a missing CourseItemService-to-CourseItem map fails inside the
            // callback.
            var response = await BllWarpper.Wrapper<List<CourseItemService>, List<CourseItem>>(
                (List<CourseItemService> service, BllResponseDataModel<List<CourseItem>> model) =>
                {
                    model.Result = Mapper.Map<List<CourseItem>>(service);
                }, GetCourseItemListApiUrl, pairs);
            return response;
        }

        /// <summary>
        /// 学生给课程老师点评
        /// </summary>
        /// <param name="courseId">课程id</param>
        /// <param name="content">点评内容</param>
        /// <param name="satisfyDegree">满意度0－5</param>
        /// <returns></returns>
        public async Task<BllResponseDataModel<object>> StudentCommentTeacher(string courseId, string content, int satisfyDegree)
        {
            // satisfyDegree is sent as decimal text with no range check here, e.g. 4 becomes "4".
            KeyValuePair<string, string>[] pairs =
            {
                new KeyValuePair<string, string>("courseId",courseId),
                new KeyValuePair<string, string>("content",content),
                new KeyValuePair<string, string>("satisfyDegree",satisfyDegree.ToString())
            };
            var response = await BllWarpper.Wrapper<object, object>(null, StudentCommentTeacherApiUrl, pairs);
            return response;
        }

    }
}
