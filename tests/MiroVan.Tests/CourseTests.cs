/*
 * Calls the course services directly against the in-process server. It covers teacher and student
 * timetables, courses paged by state with their details, lessons, students and class records, and
 * the courseware and homework lists with upload and deletion. Each test logs in first and resolves
 * a service from the container; the student part follows a new LogIn, so the same
 * ICurriculumService then answers for the student. Expected ids and counts are those of the
 * server's data. The upload tests delete what they add, so their lists end with the same records
 * they started with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using MiroVan.IServices;
using MiroVan.IServices.Course;
using MiroVan.Model.Course;
using MiroVan.Model.Student;
using MiroVan.Services.PagingStrategy;
using Newtonsoft.Json;
using Xunit;
using static MiroVan.Tests.ApiHost;

namespace MiroVan.Tests
{
    public class CourseTests
    {
        [Fact]
        public async Task TeacherAndStudentTimetablesAndTheNearestClass()
        {
            var teacher = await LogIn(Teacher, TeacherPassword);
            var curriculum = Resolve<ICurriculumService>();
            // The window runs from three days before today to three days after. Result is a JSON
            // token that ToObject turns into list items.
            var week = await curriculum.GetTeacherCurriculum(teacher.id, DateTime.Today.AddDays(-3), DateTime.Today.AddDays(3));
            var lessons = week.Result.ToObject<List<CurriculumListItemService>>();
            Assert.Equal(new[] { "L22", "L31", "L23", "L32", "L24", "L11" }, lessons.Select(l => l.id));
            Assert.Equal("物理实验课", lessons[1].title);
            // The recent class is L23, the one the student query below also reports as in session.
            Assert.Equal("L23", (await curriculum.GetRecentClass()).Result.id);

            await LogIn(Student, StudentPassword);
            var mine = await curriculum.GetStudentCurriculum(DateTime.Today.AddDays(-3), DateTime.Today.AddDays(3));
            // The student's timetable over the same window holds the teacher's lessons except L11.
            Assert.Equal(new[] { "L22", "L31", "L23", "L32", "L24" }, mine.Result.Select(l => l.id));
            var now = await curriculum.GetStudentCurriculumOnClassing(DateTime.Today.AddDays(-3), DateTime.Today.AddDays(3));
            // Of the window's lessons, only L23 is reported as going on now.
            Assert.Equal(new[] { "L23" }, now.Result.Select(l => l.id));
        }

        [Fact]
        public async Task CoursesByStatePagedWithDetailsLessonsStudentsAndClassRecords()
        {
            await LogIn(Teacher, TeacherPassword);
            // The provider keeps the status 2 filter for every page it fetches.
            var courses = new PagingDataProvider<CourseListItem>(new CouseItemPaging(), P("status", "2"));
            // With one course per page, page 1 holds k2 and page 2 holds k3, while DataTotalCount
            // reports the total of 2 across both pages.
            Assert.Equal("k2", (await courses.GetPaingDataAsync(1, 1)).Result.Single().Id);
            Assert.Equal("k3", (await courses.GetPaingDataAsync(2, 1)).Result.Single().Id);
            Assert.Equal(2, courses.DataTotalCount);
            Assert.Equal(new[] { "k2", "k3" }, CourseDetailCache.CourseDetails.Select(d => d.Id));
            // After RefreshDataAsync, DataContent holds both courses in order, not only the last
            // page fetched.
            Assert.True((await courses.RefreshDataAsync()).Success);
            Assert.Equal(new[] { "k2", "k3" }, courses.DataContent.Select(c => c.Id));

            var courseService = Resolve<ICourseService>();
            var lessons = await courseService.GetCourseIteList("k2", CourseStatus.CourseEnd);
            Assert.Equal(new[] { "L21", "L22", "L23" }, lessons.Result.Select(l => l.Id));
            // Four students at three per page leave one student alone on page 2.
            Assert.Equal(4, (await courseService.GetStudentByCourseId("k2")).Result.Count);
            var students = await Page<StudentPanelItem>(new CouseStudentManagerPagine(), 2, 3, P("courseId", "k2"));
            Assert.Equal("小丽", students.Single().UserName);
            // With asc set to false, records come newest first, so L22 comes before L21.
            var records = await Page<ClassRecordModel>(new ClassRecordPaging(), 1, 10, P("courseId", "k2"), P("asc", "false"), P("status", "2"));
            Assert.Equal(new[] { "L22", "L21" }, records.Select(r => r.TakeClassLogId));
            Assert.Equal("完成第03、04节课", records[0].Content);
        }

        [Fact]
        public async Task CourseWareListUploadBatchAndDelete()
        {
            await LogIn(Teacher, TeacherPassword);
            var courseService = Resolve<ICourseService>();
            Assert.True((await courseService.UploadCourseWare("k2", "L23", "第三单元课件.pptx", "/files/ware/u3.pptx", 3)).Success);
            // The property names of the anonymous objects are serialized as written and become the
            // field names of the JSON batch.
            var batch = new[] { "听力.mp3", "阅读.pdf" }.Select(t => new { courseId = "k2", takeClassLogId = "L23", title = t, url = "/files/ware/" + t, courseTimeIndex = 3 });
            Assert.True((await courseService.UploadCourseWareBatch(JsonConvert.SerializeObject(batch))).Success);
            var wares = await Page<CourseWareModel>(new CourseWarePaging(), 1, 10, P("courseId", "k2"));
            // Five wares: the two the course already had plus the three just added, one single and
            // two from the batch.
            Assert.Equal(5, wares.Count);
            Assert.Equal("/files/ware/听力.mp3", (await Page<CourseWareModel>(new CourseWarePaging(), 1, 10, P("Name", "听力"))).Single().FileUrl);

            // The existing wares have URLs containing /files/ware/w and the added ones do not, so
            // this picks exactly the three added here.
            var added = wares.Where(w => !w.FileUrl.Contains("/files/ware/w")).Select(w => w.Id).ToList();
            // Two are removed as a batch and the third by id. Deleting the first again fails
            // because it no longer exists.
            Assert.True((await courseService.DeleteCourseWare(added.Take(2).ToList())).Success);
            Assert.True((await courseService.DeleteCourseWareById(added[2])).Success);
            Assert.False((await courseService.DeleteCourseWareById(added[0])).Success);
            // Only the two original wares remain, in the order the server lists them.
            Assert.Equal(new[] { "第二单元课件.pdf", "第一单元课件.pptx" }, (await Page<CourseWareModel>(new CourseWarePaging(), 1, 10, P("courseId", "k2"))).Select(w => w.CourseWare));
        }

        [Fact]
        public async Task HomeWorkListUploadAndDelete()
        {
            await LogIn(Teacher, TeacherPassword);
            var works = await Page<HomeWorkModel>(new HomeWorkPaging(), 1, 10);
            Assert.Equal(new[] { "h2", "h1" }, works.Select(w => w.Id));
            // Each homework lists the students who uploaded it; h1 has two uploads.
            Assert.Equal(new[] { "小明", "小红" }, works[1].StudentHomeWorkUploadModels.Select(u => u.StudentName));

            var courseService = Resolve<ICourseService>();
            Assert.True((await courseService.UploadHomeWork("k2", "L23", "第三单元练习", "完成练习三", "/files/work/h3.docx", 3)).Success);
            // The Name filter matches on part of the title, so the single result is the homework
            // just added.
            var added = (await Page<HomeWorkModel>(new HomeWorkPaging(), 1, 10, P("Name", "第三单元"))).Single();
            Assert.Equal("完成练习三", added.Description);
            Assert.True((await courseService.DeleteHomeWork(new List<string> { added.Id })).Success);
            // After the deletion the list is back to the two original homeworks.
            Assert.Equal(2, (await Page<HomeWorkModel>(new HomeWorkPaging(), 1, 10)).Count);
        }
    }
}
