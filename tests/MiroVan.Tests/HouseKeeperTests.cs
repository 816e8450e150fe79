using System.Linq;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.FileOperator.FilDownLoad;
using MiroVan.IServices.Course;
using MiroVan.Model.Course;
using MiroVan.Services.PagingStrategy;
using MiroVan.ViewModel.QuadeTia;
using MiroVan.ViewModel.UserControl;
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
            foreach (var n in new[] { 1, 2, 3 })
                Assert.True((await Resolve<ICourseService>().UploadCourseWare("k3", "L32", $"管家课件{n}.pdf", $"/files/ware/gj{n}.pdf", 2)).Success);
            var page = new CourseWareManagerViewModel();
            await page.InitData(10);
            page.SearchKeyWords = "管家课件";
            await After(ConfigurationHelper.RefreshCourseWareListAndPagingToken, () => page.SearchCommand.Execute(null));
            Assert.Equal(3, page.TotalDataCount);

            var first = page.CourseWarePanelViewModels[0];
            Assert.Equal("删除成功!", (await After(ConfigurationHelper.TokenWaterMarkTooltip, () => first.DeleteCommand.Execute(null))).ShowMessage);
            var left = await Page<CourseWareModel>(new CourseWarePaging(), 1, 10, P("Name", "管家课件"));
            Assert.Equal(2, left.Count);
            Assert.DoesNotContain(left, w => w.Id == first.CourseWareModel.Id);

            await page.InitData(10);
            Assert.Equal("清除成功!", (await After(ConfigurationHelper.TokenWaterMarkTooltip, () => page.ClearCurrentPageCommand.Execute(null))).ShowMessage);
            Assert.Empty(await Page<CourseWareModel>(new CourseWarePaging(), 1, 10, P("Name", "管家课件")));
        }

        [Fact]
        public async Task HomeWorkManagerQueuesAStudentsHomeWorkSearchesAndDeletesOneThenThePage()
        {
            await LogIn(Teacher, TeacherPassword);
            Assert.True((await Resolve<ICourseService>().UploadHomeWork("k3", "L32", "管家作业一", "实验", "/files/work/gj1.docx", 2)).Success);
            Assert.True((await Resolve<ICourseService>().UploadHomeWork("k1", "L11", "管家作业二", "预习", "/files/work/gj2.docx", 1)).Success);
            var page = new HomeWorkManagerViewModel();
            await page.InitData(10);

            var upload = page.HomeWorkPanelViewModel.Single(p => p.HomeWorkModel.Id == "h1").HomeWorkModel.StudentHomeWorkUploadModels[0];
            upload.DownLoadCommand.Execute(null);
            var core = await FileDownLoadCore.GetCurrentAsyncs();
            for (var i = 0; i < 50 && core.GetDownLoadingFileInfo().All(f => f.FileUrl != upload.FileUrl); i++) await Task.Delay(100);
            Assert.Contains(await core.GetPauseAndDownLoadingListAsync(), f => f.FileUrl == upload.FileUrl);

            page.SearchKeyWords = "管家作业";
            await After(ConfigurationHelper.RefreshCourseWareListAndPagingToken, () => page.SearchCommand.Execute(null));
            Assert.Equal(2, page.TotalDataCount);
            var first = page.HomeWorkPanelViewModel[0];
            Assert.Equal("删除成功!", (await After(ConfigurationHelper.TokenWaterMarkTooltip, () => first.DeleteCommand.Execute(null))).ShowMessage);
            Assert.Equal(new[] { page.HomeWorkPanelViewModel[1].HomeWorkModel.Id }, (await Page<HomeWorkModel>(new HomeWorkPaging(), 1, 10, P("Name", "管家作业"))).Select(w => w.Id));

            await page.InitData(10);
            Assert.Equal("清除成功!", (await After(ConfigurationHelper.TokenWaterMarkTooltip, () => page.ClearCurrentPageCommand.Execute(null))).ShowMessage);
            Assert.Empty(await Page<HomeWorkModel>(new HomeWorkPaging(), 1, 10, P("Name", "管家作业")));
        }
    }
}
