using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.FileOperator.FilDownLoad;
using Xunit;

namespace MiroVan.Tests
{
    /// <summary>
    /// Downloads from an HTTP server on 127.0.0.1 that sends the first part of a file at once and
    /// the rest only when the test lets it (honouring Range, as a resumed download asks).
    /// </summary>
    public partial class DownloadTests : IDisposable
    {
        private const string Prefix = "http://127.0.0.1:18081/";
        /// <summary>
        /// 204800 bytes cycling through i mod 251. A chunk written at the wrong offset or written
        /// twice changes the bytes and fails the full-file comparisons.
        /// </summary>
        private static readonly byte[] Content = Enumerable.Range(0, 200 * 1024).Select(i => (byte)(i % 251)).ToArray();
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// The count starts at 0, so every response blocks after its head until a Release, and one
        /// Release frees one waiting response.
        /// </summary>
        private readonly SemaphoreSlim _gate = new SemaphoreSlim(0);

        public DownloadTests()
        {
            TestHost.Start();
            _listener.Prefixes.Add(Prefix);
            _listener.Start();
            // Serve runs in the background for as long as the listener listens.
            Task.Run(() => Serve());
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // GetContextAsync throws once Dispose closes the listener, and returning ends the
                // loop.
                try { context = await _listener.GetContextAsync(); } catch { return; }
                var range = context.Request.Headers["Range"];
                // Only the open-ended form is parsed: the six-character prefix and the trailing
                // dash are dropped, so "bytes=65536-" gives 65536.
                var from = range == null ? 0 : int.Parse(range.Substring(6).TrimEnd('-'));
                var response = context.Response;
                try
                {
                    response.StatusCode = from == 0 ? 200 : 206;
                    // chunked.bin is sent without a Content-Length, which the chunked test needs;
                    // every other file states the length of its remaining bytes.
                    if (context.Request.Url.AbsolutePath.EndsWith("chunked.bin"))
                        response.SendChunked = true;
                    else
                        response.ContentLength64 = Content.Length - from;
                    // From offset 0 the head is 65536 bytes. Resumed from 65536, the head is
                    // another 65536 and the rest after the gate is 204800 − 131072 = 73728.
                    var head = Math.Min(64 * 1024, Content.Length - from);
                    await response.OutputStream.WriteAsync(Content, from, head);
                    // Flushing delivers the head before the wait, so the client starts and reports
                    // progress while the rest is held back.
                    await response.OutputStream.FlushAsync();
                    // WaitAsync returns false on timeout and the rest is sent anyway, so an
                    // unreleased response still finishes after ten seconds.
                    await _gate.WaitAsync(TimeSpan.FromSeconds(10));
                    await response.OutputStream.WriteAsync(Content, from + head, Content.Length - from - head);
                    response.Close();
                }
                catch (Exception)
                {
                    // Writes fail when the client has dropped the connection after a pause or
                    // cancel; Abort discards the response and the loop serves the next request.
                    response.Abort();
                }
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private static Task Signal(Action<EventHandler> subscribe)
        {
            // Continuations run asynchronously so the awaiting test does not run on the
            // downloader's event thread, and TrySetResult ignores repeated events.
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            subscribe((s, e) => done.TrySetResult(true));
            return done.Task;
        }

        private static async Task Within(Task task)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(10))));
        }

        [Fact]
        public async Task DownloadPausesResumesCompletesAndIsListedAsCompleted()
        {
            var downLoader = new FileDownLoader(Prefix + "lesson.bin");
            var started = Signal(h => downLoader.OnStartDownLoad += h);
            var paused = Signal(h => downLoader.OnDownLoadPaused += h);
            var completed = Signal(h => downLoader.OnCompleted += h);
            long progress = 0;
            // Keeps the last reported total, which must end at the full file length.
            downLoader.OnTotalDownLoadSizeChanged += (s, e) => progress = e.FileByteSize;

            await downLoader.StartDownLoad();
            await Within(started);
            // The pause comes while the server holds the rest of the file; the release afterwards
            // lets the held response end.
            downLoader.Pause();
            _gate.Release();
            await Within(paused);
            await Task.Delay(200); // the paused run winds up after the event, before a person clicks resume

            // The resumed request asks for a Range from the bytes already saved, and it needs its
            // own Release.
            await downLoader.Resume();
            _gate.Release();
            await Within(completed);

            Assert.Equal(Content.Length, progress);
            var path = ConfigurationHelper.DownLoadingDic + "/" + downLoader.GetFileName();
            // Full equality shows that the resumed part was appended at the right offset.
            Assert.Equal(Content, File.ReadAllBytes(path));
            var core = await FileDownLoadCore.GetCurrentAsyncs();
            Assert.Contains(await core.GetJsonFileItemCompletedAsync(), f => f.FileUrl == Prefix + "lesson.bin");
        }

        [Fact]
        public async Task ADownloadSentWithoutALengthCompletes()
        {
            var downLoader = new FileDownLoader(Prefix + "chunked.bin");
            var completed = Signal(h => downLoader.OnCompleted += h);

            await downLoader.StartDownLoad();
            _gate.Release();
            await Within(completed);

            Assert.Equal(Content, File.ReadAllBytes(ConfigurationHelper.DownLoadingDic + "/" + downLoader.GetFileName()));
        }

        [Fact]
        public async Task CancelledDownloadLeavesNoFileAndNoRecord()
        {
            var downLoader = new FileDownLoader(Prefix + "cancelled.bin");
            var started = Signal(h => downLoader.OnStartDownLoad += h);
            var cancelled = Signal(h => downLoader.OnCanceld += h);

            await downLoader.StartDownLoad();
            await Within(started);
            // The cancel comes while the rest of the file is held, so it stops a download that is
            // unfinished.
            await downLoader.Cancel();
            _gate.Release();
            await Within(cancelled);

            Assert.False(File.Exists(ConfigurationHelper.DownLoadingDic + "/" + downLoader.GetFileName()));
            var core = await FileDownLoadCore.GetCurrentAsyncs();
            Assert.DoesNotContain(await core.GetPauseAndDownLoadingListAsync(), f => f.FileUrl == Prefix + "cancelled.bin");
        }

        [Fact]
        public async Task UnsupportedOrRepeatedDownloadsFreeTheirSlotsAndAnEmptiedRecordFileReadsAsEmpty()
        {
            // Only three downloads run at once; FTP is refused, and each refusal must free its slot.
            for (var i = 0; i < 5; i++)
            {
                // Each refused start must complete within ten seconds. Five starts exceed the
                // three slots, so a slot that was never freed would show here.
                await Within(new FileDownLoader("ftp://127.0.0.1/file" + i + ".bin").StartDownLoad());
            }

            // Starting a running download again takes no slot.
            var running = new FileDownLoader(Prefix + "again.bin");
            var completed = Signal(h => running.OnCompleted += h);
            await running.StartDownLoad();
            for (var i = 0; i < 3; i++)
            {
                // Repeated starts of the running download must each return within ten seconds.
                await Within(running.StartDownLoad());
            }
            // One Release completes the single running download.
            _gate.Release();
            await Within(completed);

            var emptyFile = Path.Combine(TestHost.WorkDir, "empty.json");
            File.WriteAllText(emptyFile, "");
            // A record file of zero length reads as an empty list, not as an error.
            Assert.Empty(await JsonFileOperateHelper.GetAllItemsAsync<FileDownLoadProperty>(emptyFile));
            // A list written back with its last item removed is read back empty.
            await JsonFileOperateHelper.CoverFile(emptyFile, new List<FileDownLoadProperty> { FileDownLoader.CreateFileDownLoadProperty(Prefix + "gone.bin") });
            await JsonFileOperateHelper.CoverFile(emptyFile, new List<FileDownLoadProperty>());
            Assert.Empty(await JsonFileOperateHelper.GetAllItemsAsync<FileDownLoadProperty>(emptyFile));
        }
    }
}
