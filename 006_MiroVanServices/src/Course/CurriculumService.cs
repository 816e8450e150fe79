/*
 * Fetches class schedules from the remote API: a teacher's schedule over a date range, a student's
 * schedule over a date range, the same student query with an extra flag, and the single most
 * recent class. Each ranged method formats its bounds as two yyyy-MM-dd dates joined by a comma
 * and packs them with any other parameters into key/value pairs. It then awaits BllWarpper.Wrapper
 * with a callback that copies the payload into the response's Result. The teacher query returns
 * raw JSON, while the student queries are typed as CurriculumListItemService.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiroVan.IServices.Course;
using MiroVan.Model;
using MiroVan.Model.Course;
using MiroVan.ServiceModel.Course;
using MiroVan.Services.BllWrapper;
using Newtonsoft.Json.Linq;

namespace MiroVan.Services.Course
{
    /// <summary>
    /// 课程表服务
    /// </summary>
    public class CurriculumService : ICurriculumService
    {
        /// <summary>
        /// 教师的课程列表接口Url
        /// </summary>
        private readonly string _teacherCourseListApiUrl = "/api/v1.0/takeClass/getTeacherClassSchedule";

        /// <summary>
        /// 学生的课程列表接口Url
        /// </summary>
        private readonly string _studentCourseListApiUrl = "/api/v1.0/takeClass/getStudentClassSchedule";

        /// <summary>
        /// 最近的课程
        /// </summary>
        private readonly string _recentCourseApiUrl = "/api/v1.0/takeClass/getRecentClass";

        public async Task<BllResponseDataModel<JToken>> GetTeacherCurriculum(string teacherId, DateTime startDate, DateTime endDate)
        {
            // Only the date part of each bound is kept, so any time of day is dropped. The range
            // goes under "regionTime" for teachers but under "classTime" in the student queries
            // below.
            var timeSpan = string.Format("{0:yyyy-MM-dd},{1:yyyy-MM-dd} ", startDate, endDate);
            KeyValuePair<string, string>[] pairs =
            {
                new KeyValuePair<string, string>("teacherId", teacherId),
                new KeyValuePair<string, string>("regionTime", timeSpan)
            };
            // The payload is kept as an untyped JToken, so callers read the teacher schedule's
            // fields themselves.
            var response = await BllWarpper.Wrapper<JToken, JToken>((o, model) =>
            {
                //成功之后的设置属性值
                model.Result = o;
            }, _teacherCourseListApiUrl, pairs);
            return response;
        }

        public async Task<BllResponseDataModel<List<CurriculumListItemService>>> GetStudentCurriculum(DateTime startDate, DateTime endDate)
        {
            var timeSpan = string.Format("{0:yyyy-MM-dd},{1:yyyy-MM-dd} ", startDate, endDate);
            // The date range is the only parameter sent, so this method does not choose which
            // student's schedule comes back.
            KeyValuePair<string, string>[] pairs =
            {
                new KeyValuePair<string, string>("classTime", timeSpan)
            };
            var response = await BllWarpper.Wrapper<List<CurriculumListItemService>, List<CurriculumListItemService>>((o, model) =>
            {
                //成功之后的设置属性值
                model.Result = o;
            }, _studentCourseListApiUrl, pairs);
            return response;
        }

        public async Task<BllResponseDataModel<List<CurriculumListItemService>>> GetStudentCurriculumOnClassing(DateTime startDate, DateTime endDate)
        {
            var timeSpan = string.Format("{0:yyyy-MM-dd},{1:yyyy-MM-dd} ", startDate, endDate);
            // Posts to the same endpoint as GetStudentCurriculum and differs only in the extra
            // "isHavingClass" pair carrying the literal text "True".
            KeyValuePair<string, string>[] pairs =
            {
                new KeyValuePair<string, string>("classTime", timeSpan),
                new KeyValuePair<string, string>("isHavingClass","True")
            };
            var response = await BllWarpper.Wrapper<List<CurriculumListItemService>, List<CurriculumListItemService>>((o, model) =>
            {
                //成功之后的设置属性值
                model.Result = o;
            }, _studentCourseListApiUrl, pairs);
            return response;
        }

        public async Task<BllResponseDataModel<CurriculumListItemService>> GetRecentClass()
        {
            // No pairs are passed, so this calls the Wrapper form that takes only a callback and a
            // path. A single item rather than a list is expected as the payload.
            var response = await BllWarpper.Wrapper<CurriculumListItemService, CurriculumListItemService>((o, model) =>
            {
                //成功之后的设置属性值
                model.Result = o;
            }, _recentCourseApiUrl);
            return response;
        }
    }
}
