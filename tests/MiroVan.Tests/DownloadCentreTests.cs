/*
 * Drives the download centre's two view models over the local HTTP server and helpers of the
 * DownloadTests partial class. Each response holds back the rest of its file until the test
 * releases _gate, so a download stays in progress for as long as the test needs it to be listed,
 * paused or cancelled. One test takes a running download through pause-all, resume and cancel from
 * its panel. The other completes two downloads, then searches, lists and deletes them on the
 * downloaded page.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.FileOperator.FilDownLoad;
using MiroVan.ViewModel.DownLoad;
using Xunit;

namespace MiroVan.Tests
{
    /// <summary>
    /// The download centre's two pages over the download server of DownloadTests, driven as their views drive them.
    /// </summary>
    public partial class DownloadTests
    {
        [Fact]
        public async Task DownloadingPageListsARunningDownloadPausesAllResumesPausesAndCancels()
        {
            // The downloader must have raised OnStartDownLoad before Init, so the centre lists it
            // among the running downloads.
            var downLoader = new FileDownLoader(Prefix + "centre.bin");
            var started = Signal(h => downLoader.OnStartDownLoad += h);
            await downLoader.StartDownLoad();
            await Within(started);
            var centre = new DownLoadingViewModel();
            await centre.Init();
            var panel = centre.DownLoadingPanelViewModels.Single(p => p.DownLoadingInfoModel.FileName == downLoader.GetFileName());
            // A button showing pause means the panel sees the download as running.
            Assert.Equal("pause", panel.PauseOrResumeButtonContent);

            var paused = Signal(h => downLoader.OnDownLoadPaused += h);
            centre.PausingAllCommand.Execute(null);
            // The held response is released only after the pause, so the paused download is not
            // finished by the rest of the file first.
            _gate.Release();
            await Within(paused);
            Assert.Equal("start", panel.PauseOrResumeButtonContent);
            // Gives the paused run time to wind up after its event before the panel starts a new
            // one.
            await Task.Delay(200);
            started = Signal(h => downLoader.OnStartDownLoad += h);
            // The panel's own command resumes the download, and the button shows pause again.
            panel.PauseOrResumeCommand.Execute(null);
            await Within(started);
            Assert.Equal("pause", panel.PauseOrResumeButtonContent);

            paused = Signal(h => downLoader.OnDownLoadPaused += h);
            panel.PauseOrResumeCommand.Execute(null);
            _gate.Release();
            await Within(paused);
            await Task.Delay(200);
            // Cancelling finishes in the background, so the record is polled for up to 50 × 100 ms
            // = 5 s before it must be gone.
            panel.CancelCommand.Execute(null);
            var core = await FileDownLoadCore.GetCurrentAsyncs();
            for (var i = 0; i < 50 && (await core.GetPauseAndDownLoadingListAsync()).Any(f => f.FileUrl == Prefix + "centre.bin"); i++) await Task.Delay(100);
            Assert.DoesNotContain(await core.GetPauseAndDownLoadingListAsync(), f => f.FileUrl == Prefix + "centre.bin");
        }

        [Fact]
        public async Task DownloadedPageFindsFilesByNameAndDeletesOneAfterTheConfirmation()
        {
            // Each download gets its own Release, and its completion is awaited before the next
            // one starts.
            foreach (var name in new[] { "report-a.pdf", "report-b.pdf" })
            {
                var downLoader = new FileDownLoader(Prefix + name);
                var completed = Signal(h => downLoader.OnCompleted += h);
                await downLoader.StartDownLoad();
                _gate.Release();
                await Within(completed);
            }
            var page = new DownLoadedViewModel();
            await page.Init(10);
            page.SearchKeyWords = "report-";
            // The search ends with a message on RefreshCourseWareListAndPagingToken, and After
            // waits for it before the page is read.
            await ApiHost.After(ConfigurationHelper.RefreshCourseWareListAndPagingToken, () => page.SearchCommand.Execute(null));
            Assert.Equal(2, page.PagingViewModel.PagingInfo.TotalDataCount);
            // The page lists the later download first.
            Assert.Equal(new[] { "report-b.pdf", "report-a.pdf" }, page.DownLoadingPanelViewModels.Select(p => p.DownLoadingInfoModel.FileName));

            var file = ConfigurationHelper.DownLoadingDic + "/report-a.pdf";
            Assert.True(File.Exists(file));
            // Index 1 is report-a. After confirms the delete popup, and the file is then removed
            // from DownLoadingDic.
            Assert.Equal("删除成功!", (await ApiHost.After(ConfigurationHelper.TokenWaterMarkTooltip, () => page.DownLoadingPanelViewModels[1].DeleteFileCommand.Execute(null))).ShowMessage);
            Assert.False(File.Exists(file));
            // Reloading shows the record is gone as well as the file.
            await page.Init(10);
            Assert.Equal(new[] { "report-b.pdf" }, page.DownLoadingPanelViewModels.Select(p => p.DownLoadingInfoModel.FileName));
        }
    }
}
