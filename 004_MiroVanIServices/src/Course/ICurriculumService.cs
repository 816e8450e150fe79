/*
 * Declares async curriculum queries, each wrapped in BllResponseDataModel: a teacher's schedule as
 * raw JSON for a date range, a student's schedule in two variants, and the recent class.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiroVan.Model;
using MiroVan.Model.Course;

namespace MiroVan.IServices.Course
{
    public interface ICurriculumService
    {
        /// <summary>
        /// Unlike the student queries, this result stays untyped JSON rather than a list.
        /// </summary>
        Task<BllResponseDataModel<JToken>> GetTeacherCurriculum(string teacherId, DateTime startDate, DateTime endDate);

        Task<BllResponseDataModel<List<CurriculumListItemService>>> GetStudentCurriculum(DateTime startDate, DateTime endDate);

        Task<BllResponseDataModel<List<CurriculumListItemService>>> GetStudentCurriculumOnClassing(DateTime startDate, DateTime endDate);

        Task<BllResponseDataModel<CurriculumListItemService>> GetRecentClass();
    }
}
