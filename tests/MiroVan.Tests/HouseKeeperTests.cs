/*
 * Drives the course-ware and homework manager view models against the server the tests log in to.
 * Records are created through ICourseService, and the page view models then search, delete one row
 * and clear a page. Each outcome is checked both by the tooltip message the command sends and by
 * paging the service again. The download test uploads a generated file with a Chinese name and
 * pauses a FileDownLoader as it starts. It checks that another request still completes during the
 * pause, then resumes and compares the downloaded bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.FileOperator.FilDownLoad;
using MiroVan.IServices.Course;
using MiroVan.Model.Course;
using MiroVan.Services.PagingStrategy;
using MiroVan.ViewModel.QuadeTia;
using MiroVan.ViewModel.UserControl;
using MiroVan.ViewModel.ViewModelHelper;
using Xunit;
using static MiroVan.Tests.ApiHost;

namespace MiroVan.Tests
{
    public class HouseKeeperTests
    {
        [Fact]
        public async Task CourseWareManagerSearchesByNameAndDeletesOneThenThePage()
        {
            await LogIn(Teacher, TeacherPassword);
            // Three records share the keyword, so the count of 3 after the search holds only if no
            // other matching course ware is left on the server.
            foreach (var n in new[] { 1, 2, 3 })
                Assert.True((await Resolve<ICourseService>().UploadCourseWare("k3", "L32", $"管家课件{n}.pdf", $"/files/ware/gj{n}.pdf", 2)).Success);
            var page = new CourseWareManagerViewModel();
            await page.InitData(10);
            page.SearchKeyWords = "管家课件";
            // After runs the command and waits for a message on the given token, so TotalDataCount
            // is read only once the list has been refreshed.
            await After(ConfigurationHelper.RefreshCourseWareListAndPagingToken, () => page.SearchCommand.Execute(null));
            Assert.Equal(3, page.TotalDataCount);

            var first = page.CourseWarePanelViewModels[0];
            // The deletion is checked twice: by the tooltip the command sends, and by paging the
            // service for the same keyword, which must return the other two records without the
            // deleted Id.
            Assert.Equal("删除成功!", (await After(ConfigurationHelper.TokenWaterMarkTooltip, () => first.DeleteCommand.Execute(null))).ShowMessage);
            var left = await Page<CourseWareModel>(new CourseWarePaging(), 1, 10, P("Name", "管家课件"));
            Assert.Equal(2, left.Count);
            Assert.DoesNotContain(left, w => w.Id == first.CourseWareModel.Id);

            // The page is reloaded first so its current page holds the two remaining records;
            // clearing it must leave none matching the keyword.
            await page.InitData(10);
            Assert.Equal("清除成功!", (await After(ConfigurationHelper.TokenWaterMarkTooltip, () => page.ClearCurrentPageCommand.Execute(null))).ShowMessage);
            Assert.Empty(await Page<CourseWareModel>(new CourseWarePaging(), 1, 10, P("Name", "管家课件")));
        }

        [Fact]
        public async Task ACourseWareWithAChineseNameIsDownloadedWholeAndAPauseHoldsNoOtherCall()
        {
            await SignIn(Teacher, TeacherPassword, UserAccountType.Teacher);
            var file = Path.Combine(TestHost.WorkDir, "第2课_板书.pdf");
            // 8 << 20 gives 8,388,608 bytes whose values repeat every 251, so a missing or shifted
            // block shows up in the final comparison.
            var content = Enumerable.Range(0, 8 << 20).Select(i => (byte)(i % 251)).ToArray();
            File.WriteAllBytes(file, content);
            // The helper's returned path is appended to the server's /files/ prefix to form the
            // address stored with the course ware.
            var url = $"{ConfigurationHelper.RequestBaseUrl}/files/" + await (await AliOssHelper.CreateAliOssHelperSingleton()).UploadFileAsync("t1", file, "k3", null, new CancellationTokenSource());
            Assert.True((await Resolve<ICourseService>().UploadCourseWare("k3", "L32", "第2课_板书.pdf", url, 2)).Success);
            var page = new CourseWareManagerViewModel();
            await page.InitData(10);
            var ware = page.CourseWarePanelViewModels.Single(p => p.CourseWareModel.CourseWare == "第2课_板书.pdf").CourseWareModel;

            // CourseWarePanelViewModel's DownLoadCommand, without its (WPF) start and end tooltips; paused as it starts.
            var downLoader = new FileDownLoader(ware.FileUrl);
            var paused = new TaskCompletionSource<bool>();
            var completed = new TaskCompletionSource<bool>();
            // Pause is called only until the first pause is reported, so a start raised again by
            // Resume is not paused a second time.
            downLoader.OnStartDownLoad += (s, e) => { if (!paused.Task.IsCompleted) downLoader.Pause(); };
            downLoader.OnDownLoadPaused += (s, e) => paused.TrySetResult(true);
            downLoader.OnCompleted += (s, e) => completed.TrySetResult(true);
            await downLoader.StartDownLoad();
            Assert.Same(paused.Task, await Task.WhenAny(paused.Task, Task.Delay(10000)));
            // A paging request made while the download is paused must finish within 10 seconds, or
            // the WhenAny returns the delay and the assertion fails.
            var courses = new CouseItemPaging().GetProviderPageingInfoAsync(1, 10, P("status", "2"));
            Assert.Same(courses, await Task.WhenAny(courses, Task.Delay(10000)));
            Assert.True(courses.Result.Success);

            await Task.Delay(200);
            await downLoader.Resume();
            Assert.Same(completed.Task, await Task.WhenAny(completed.Task, Task.Delay(20000)));
            // The file is read from the download folder under the name the downloader reports, and
            // it must match the generated bytes exactly.
            Assert.Equal(content, File.ReadAllBytes(ConfigurationHelper.DownLoadingDic + "/" + downLoader.GetFileName()));
            Assert.True((await Resolve<ICourseService>().DeleteCourseWareById(ware.Id)).Success);
        }

        [Fact]
        public async Task HomeWorkManagerQueuesAStudentsHomeWorkSearchesAndDeletesOneThenThePage()
        {
            await LogIn(Teacher, TeacherPassword);
            Assert.True((await Resolve<ICourseService>().UploadHomeWork("k3", "L32", "管家作业一", "实验", "/files/work/gj1.docx", 2)).Success);
            Assert.True((await Resolve<ICourseService>().UploadHomeWork("k1", "L11", "管家作业二", "预习", "/files/work/gj2.docx", 1)).Success);
            var page = new HomeWorkManagerViewModel();
            await page.InitData(10);

            // h1 is not created by this test; the download of its first student upload is started
            // through the row's command.
            var upload = page.HomeWorkPanelViewModel.Single(p => p.HomeWorkModel.Id == "h1").HomeWorkModel.StudentHomeWorkUploadModels[0];
            upload.DownLoadCommand.Execute(null);
            var core = await FileDownLoadCore.GetCurrentAsyncs();
            // Polls up to 50 times at 100 ms for the download core to list the file, then requires
            // it among the paused or downloading entries.
            for (var i = 0; i < 50 && core.GetDownLoadingFileInfo().All(f => f.FileUrl != upload.FileUrl); i++) await Task.Delay(100);
            Assert.Contains(await core.GetPauseAndDownLoadingListAsync(), f => f.FileUrl == upload.FileUrl);

            page.SearchKeyWords = "管家作业";
            await After(ConfigurationHelper.RefreshCourseWareListAndPagingToken, () => page.SearchCommand.Execute(null));
            Assert.Equal(2, page.TotalDataCount);
            var first = page.HomeWorkPanelViewModel[0];
            Assert.Equal("删除成功!", (await After(ConfigurationHelper.TokenWaterMarkTooltip, () => first.DeleteCommand.Execute(null))).ShowMessage);
            // Only the second row's Id may remain for the keyword, which ties the service state to
            // the order the page shows.
            Assert.Equal(new[] { page.HomeWorkPanelViewModel[1].HomeWorkModel.Id }, (await Page<HomeWorkModel>(new HomeWorkPaging(), 1, 10, P("Name", "管家作业"))).Select(w => w.Id));

            await page.InitData(10);
            Assert.Equal("清除成功!", (await After(ConfigurationHelper.TokenWaterMarkTooltip, () => page.ClearCurrentPageCommand.Execute(null))).ShowMessage);
            Assert.Empty(await Page<HomeWorkModel>(new HomeWorkPaging(), 1, 10, P("Name", "管家作业")));
        }
    }
}
