/*
 * Runs the live class tools end to end after entering a class through LiveGlobalInfoProvider.Init.
 * It covers document upload, transcoding into page images and reuse of earlier lessons' documents,
 * as well as sign-in records per lesson, tip-offs, gifts and chat text. It also covers the
 * after-class comments, homework and course ware. Most checks wait on a Messenger token through
 * After and read the TransmissionData sent. Many then confirm server state by paging a service and
 * deleting what the test made. LiveGlobalInfoProvider is static, so Dispose clears its document
 * list after each test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices;
using MiroVan.IServices.Comment;
using MiroVan.IServices.Course;
using MiroVan.Model.CommentManager;
using MiroVan.Model.Course;
using MiroVan.Services.PagingStrategy;
using MiroVan.ViewModel.NimLiveRoom;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;
using MiroVan.ViewModel.NimLiveRoom.Request;
using MiroVan.ViewModel.UserControl;
using MiroVan.ViewModel.ViewModelHelper;
using NIM.DocTransition;
using Xunit;
using static MiroVan.Tests.ApiHost;

namespace MiroVan.Tests
{
    /// <summary>
    /// The live class's tools through their view models, the NIM stand-in (upload, transcoding, pages over HTTP),
    /// stubs/Aliyun.OSS and stubs/MiroVanServer. The views, the whiteboard and ChatRoomViewModel (sign-in and gift
    /// chat messages, the history record list) need PresentationCore/PresentationFramework: followed through the code.
    /// Documents are uploaded for course k1, which no other test lists; each test ends the class's document list as
    /// LiveGlobalInfoProvider.EndClassNotifyServer does.
    /// </summary>
    public class LiveClassToolsTests : IDisposable
    {
        public LiveClassToolsTests() => TestHost.Start();

        /// <summary>
        /// DocumentList is filled by Init and shared by all tests; left full, a later Single lookup
        /// by name could find two entries.
        /// </summary>
        public void Dispose() => LiveGlobalInfoProvider.DocumentList.Clear();

        /// <summary>Logs in, sets the current user as the log-in does and enters the class (LiveGlobalInfoProvider.Init).</summary>
        private static async Task EnterClass(string account, string password, UserAccountType type, string courseId, string lesson)
        {
            await SignIn(account, password, type);
            // The handler is attached before Init so a success raised during the call is not
            // missed; the 10-second WhenAny fails the test instead of hanging.
            var entered = new TaskCompletionSource<GlobleInitResponseModel>();
            LiveGlobalInfoProvider.OnInitSuccessEvent += (s, e) => entered.TrySetResult(e);
            await LiveGlobalInfoProvider.Init(courseId, "课程", 1, lesson, TakeClassType.FormalCourse);
            Assert.Same(entered.Task, await Task.WhenAny(entered.Task, Task.Delay(10000)));
        }

        /// <summary>A file of the given pages (the stand-in counts a PDF's page objects).</summary>
        private static string Doc(string name, int pages)
        {
            TestHost.Start();
            var path = Path.Combine(TestHost.WorkDir, name);
            // Writes a PDF header and one page dictionary per page, so pages = 2 yields two page
            // objects and pages = 0 writes only the header line.
            File.WriteAllText(path, "%PDF-1.4\n" + string.Concat(Enumerable.Repeat("<< /Type /Page >>\n", pages)));
            return path;
        }

        /// <summary>A one-page PDF uploaded earlier in a course (k1 unless given) for a lesson, through NimDocumentLibHelper.UploadFile.</summary>
        private static async Task<string> Uploaded(string name, string lesson, string courseId = "k1")
        {
            var path = Doc(name, 1);
            var uploaded = new TaskCompletionSource<int>();
            // UploadFile answers FileStartUpload at once; the final code arrives later through the
            // first callback, which is awaited and must be 200, while progress is ignored.
            Assert.Equal(FileUploadResponseCode.FileStartUpload, await new NimDocumentLibHelper().UploadFile(path, name, courseId, lesson, 1,
                (code, url, json, data) => uploaded.TrySetResult(code), (done, total, json, data) => { }));
            Assert.Equal(200, await uploaded.Task);
            return path;
        }

        private static FileUploadWithTranscodingViewModel Row() => new FileUploadWithTranscodingViewModel("L11", LiveRoomFilePanelState.WaitForUpload);

        /// <summary>
        /// Executes a use command and returns the FileSaveInfo sent on LiveRoomUseImage, whose
        /// PictureInfos hold the page image paths.
        /// </summary>
        private static async Task<FileSaveInfo> Use(System.Windows.Input.ICommand use) =>
            (FileSaveInfo)(await After(ConfigurationHelper.LiveRoomUseImage, () => use.Execute(null))).TransmissionData;

        [Fact]
        public async Task TwoUploadsAreTranscodedAndDownloadedEachOnItsOwnRowAndOtherTypesAreRefused()
        {
            await EnterClass(Teacher, TeacherPassword, UserAccountType.Teacher, "k1", "L11");
            var states = new ConcurrentQueue<Tuple<string, LiveRoomFilePanelState>>();
            // The queue itself is the recipient, so Unregister(states) later removes exactly this
            // handler; a ConcurrentQueue is used because the rows run on another thread.
            Messenger.Default.Register<MessengerTransmissionModel>(states, ConfigurationHelper.LiveRoomFileUploadStateChanged,
                m => states.Enqueue((Tuple<string, LiveRoomFilePanelState>)m.TransmissionData));
            // Rows are made on the UI thread, where their transcoding bar (a DispatcherTimer) ticks.
            var made = new TaskCompletionSource<FileUploadWithTranscodingViewModel[]>();
            // The result is set before Dispatcher.Run, which then keeps the thread pumping for the
            // rows' timers; IsBackground lets the test process exit while it runs.
            new Thread(() => { made.SetResult(new[] { Row(), Row() }); Dispatcher.Run(); }) { IsBackground = true }.Start();
            var rows = await made.Task;
            // A two-page PDF and a Word file (FileConverter makes it a one-page PDF), both transcoding at once.
            Assert.All(await Task.WhenAll(rows[0].StartUpload(Doc("two.pdf", 2)), rows[1].StartUpload(Doc("notes.docx", 0))),
                code => Assert.Equal(FileUploadResponseCode.FileStartUpload, code));
            // Waits at most 300 × 100 ms, 30 seconds, for two ReadyUse messages, one per row, and
            // stops early once both have arrived.
            for (var i = 0; i < 300 && states.Count(s => s.Item2 == LiveRoomFilePanelState.ReadyUse) < 2; i++) await Task.Delay(100);
            Messenger.Default.Unregister(states);

            // Each row goes through the states FileUpLoadWithTranscoding shows, and uses its own file's pages.
            Assert.All(rows, r => Assert.Equal(new[] { LiveRoomFilePanelState.Transcoding, LiveRoomFilePanelState.DownLoading, LiveRoomFilePanelState.ReadyUse },
                states.Where(s => s.Item1 == r.Id).Select(s => s.Item2).ToArray()));
            var used = new[] { await Use(rows[0].UseCommand), await Use(rows[1].UseCommand) };
            // The two rows must give different image counts, 3 and 2, so each use command reads
            // its own file's pages rather than the other's.
            Assert.Equal(new[] { 3, 2 }, used.Select(u => u.PictureInfos.Count));
            Assert.All(used.SelectMany(u => u.PictureInfos), p => Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(p.Path).Take(2)));
            Assert.Equal(FileUploadResponseCode.TypeError, await Row().StartUpload(Doc("notes.txt", 0)));
            // Opened again, the library lists both as ready to use.
            Assert.Equal(new[] { LiveRoomFilePanelState.ReadyUse, LiveRoomFilePanelState.ReadyUse },
                new LivingRoomDocumentLibViewModel().InitDocumentInfo().Select(r => r.State).ToArray());
        }

        [Fact]
        public async Task AnEarlierLessonsDocumentIsDownloadedOnceAndUsedAndAMissingOneIsReported()
        {
            // The document is uploaded for lesson L10 before entering L11, so Init must list it as
            // a document of an earlier lesson.
            await Uploaded("history.pdf", "L10");
            await EnterClass(Teacher, TeacherPassword, UserAccountType.Teacher, "k1", "L11");
            // The item ChatRoomViewModel.InitHistoryCourseWareRecord makes of it for lesson L10's record.
            var document = LiveGlobalInfoProvider.DocumentList.Single(d => d.TransDocumentInfo.Name == "history.pdf");
            var item = new HistoryCourseWareItemViewModel { IsDownLoad = document.IsDownLoad, FileSaveInfo = document.LoaclFileInfo, DocTrans = document.TransDocumentInfo };
            var used = await Use(item.UseCommand);
            Assert.Equal(2, used.PictureInfos.Count(p => File.Exists(p.Path)));
            // The second use must send the same FileSaveInfo instance, so a document already
            // downloaded is reused rather than fetched again.
            Assert.Same(used, await Use(item.UseCommand));

            // A newer document of another course in the platform's list hides none of this course's.
            await Uploaded("other-course.pdf", "L90", "k9");
            // The static list is cleared so the next Init rebuilds it, and history.pdf shows up
            // only if Init still finds it after the k9 upload.
            LiveGlobalInfoProvider.DocumentList.Clear();
            await EnterClass(Teacher, TeacherPassword, UserAccountType.Teacher, "k1", "L11");
            Assert.Contains(LiveGlobalInfoProvider.DocumentList, d => d.TransDocumentInfo.Name == "history.pdf");

            // An empty DocTransInfo gives the command nothing to look up, so it sends a popup on
            // TokenLiveInfoPopup and IsEnable stays true.
            var missing = new HistoryCourseWareItemViewModel { DocTrans = new DocTransInfo() };
            var notice = await After(ConfigurationHelper.TokenLiveInfoPopup, () => missing.UseCommand.Execute(null));
            Assert.Equal("未获取到该文件信息", ((CommonMessageModel)notice.TransmissionData).Message);
            Assert.True(missing.IsEnable);
        }

        [Fact]
        public async Task ASignInIsRecordedWithoutAnEarlierReadAndKeptApartFromOtherClasses()
        {
            TestHost.Start();
            // ActualSignNumber matches the single IsSign entry; s2 has a name so the panel's list
            // of students who did not sign can be checked by it.
            var record = new SignRecorder
            {
                SignVirtualRoomNumber = 2, ActualSignNumber = 1,
                StudentInfos = new List<SignStudentInfo> { new SignStudentInfo { UserId = "s1", IsSign = true }, new SignStudentInfo { UserId = "s2", UserName = "小红" } }
            };
            // What TeacherSignViewModel does when its count-down stops; ChatAndHouseKeeper shows the SignRecordPanel sent.
            var panel = await After(ConfigurationHelper.NotifyToShowSignInfo, () => new SignRecordCommand("L11").AddRecord(record));
            Assert.Equal("小红", ((SignRecordPanelViewModel)panel.TransmissionData).NotSignUserInfo.Single().UserName);
            // A new command for the same lesson reads back the very record instance, while lesson
            // L23 reads none, so records are kept per lesson.
            Assert.Same(record, (await new SignRecordCommand("L11").InitFile()).Single());
            Assert.Empty(await new SignRecordCommand("L23").InitFile());
        }

        [Fact]
        public async Task ATipOffNeedsAChoiceAndForOtherAReason()
        {
            await EnterClass(Student, StudentPassword, UserAccountType.Student, "k2", "L23");
            var tipOff = new TipOffViewModel();
            // Each press with an incomplete form only sets PromptInfo: a choice is checked first,
            // then, for the Other type, the content.
            tipOff.TipOffCommand.Execute(null);
            Assert.Equal("请先选择一个举报项", tipOff.PromptInfo);
            tipOff.TipOffType = TipOffType.Other;
            tipOff.TipOffCommand.Execute(null);
            Assert.Equal("请输入举报内容", tipOff.PromptInfo);
            tipOff.Content = "上课一直在打电话";
            await After(ConfigurationHelper.LiveTipOffSuccess, () => tipOff.TipOffCommand.Execute(null));
        }

        [Fact]
        public async Task AStudentGivesTheClassTeacherAGiftTheyCanAfford()
        {
            // Emptying GiftModels means the three gifts listed below must come from Init, not from
            // a list another test left.
            LiveGlobalInfoProvider.GiftModels = new List<MiroVan.Model.Live.GiftModel>(); // as in a new program
            await EnterClass(Student, StudentPassword, UserAccountType.Student, "k2", "L23");
            Assert.Equal(new[] { "g1", "g2", "g3" }, new GiftViewModel().GiftModels.Select(g => g.Id));
            // StudentMainWindowViewModel.StartClass takes the teacher of the class chosen.
            var today = DateTime.Today;
            // The teacher is taken from the lesson's entry in the curriculum from today to
            // tomorrow, so L23 must be on the schedule for the test day.
            LiveGlobalInfoProvider.TeacherId = (await Resolve<ICurriculumService>().GetStudentCurriculumOnClassing(today, today.AddDays(1))).Result.Single(c => c.id == "L23").teacherId;
            var gift = new GiftViewModel { SelectedGiftId = "g1" };
            Assert.Equal("g1", (await After(ConfigurationHelper.StudentGivingGiftSuccess, () => gift.GivingGiftCommand.Execute(null))).TransmissionData);
            gift.SelectedGiftId = "g3";
            // g3 is refused with a popup on TokenLiveInfoPopup instead of the success token.
            var refused = await After(ConfigurationHelper.TokenLiveInfoPopup, () => gift.GivingGiftCommand.Execute(null));
            Assert.Equal("礼物赠送失败：小马币不足", ((CommonMessageModel)refused.TransmissionData).Message);
        }

        [Fact]
        public async Task AfterClassTheTeacherCommentsStudentsSetsHomeworkAndSubmitsTheCoursewareUsed()
        {
            // The uploaded PDF's path is kept so its bytes can be compared with what the submitted
            // source address serves.
            var pdf = await Uploaded("used.pdf", "L11");
            await EnterClass(Teacher, TeacherPassword, UserAccountType.Teacher, "k1", "L11");
            // A student who joined the class, as NimTestViewModel records them.
            LiveGlobalInfoProvider.UserBriefRecord["s2"] = new MiroVan.Model.User.UserBriefInfo { UserId = "s2", UserName = "小红", UserType = UserAccountType.Student };
            var window = new CommentCourseWareHomeWorkViewModel();
            window.InitStudentInfo();
            window.CommentContent = "课堂表现很好";
            window.CommentCommitCommand.Execute(null);
            Assert.Equal("请至少选择一位同学进行操作！", window.ErrorInfo);
            window.CommentUserPanel.Single().IsChecked = true;
            Assert.Equal("评论成功!", (await After(ConfigurationHelper.TokenWaterMarkTooltip, () => window.CommentCommitCommand.Execute(null))).ShowMessage);

            // Homework: what FileUploadingPanelViewModel.UploadAction does once its (WPF) OpenFileDialog has given the file.
            var homework = window.FileUploadingPanelViewModels.First(p => p.ButtonName == "作业");
            var url = $"{ConfigurationHelper.RequestBaseUrl}/files/" + await (await AliOssHelper.CreateAliOssHelperSingleton()).UploadFileAsync("t1", Doc("lesson__homework.docx", 0), "k1", null, new CancellationTokenSource());
            // The panel's private raisers are invoked in order, started with no arguments, then
            // completed with the address prefixed by the button name; the stored homework address
            // is later asserted to equal url without that prefix.
            foreach (var raise in new[] { "OnOnUploadStarted", "OnOnUploadCompleted" })
                typeof(FileUploadingPanelViewModel).GetMethod(raise, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(homework, raise == "OnOnUploadStarted" ? null : new object[] { "作业_" + url });
            window.HomeWorkDecrbe = "完成课后练习";
            Assert.Equal("上传成功!", (await After(ConfigurationHelper.TokenWaterMarkTooltip, () => window.HomeWorkCommitCommand.Execute(null))).ShowMessage);

            // Courseware: the document used in class, chosen on the panel, is submitted with its source address.
            window.CourseWareCommitCommand.Execute(null);
            Assert.Equal("未 上传/选择 课件，不能提交！", window.ErrorInfo);
            // used.pdf is chosen by name among the documents used in class, and its SourcePath is
            // what the commit submits.
            var choice = window.GetAddedCourseWareChoosingViewModel().Single(c => c.CourseWareName == "used.pdf");
            choice.IsChecked = true;
            Assert.Equal("上传成功!", (await After(ConfigurationHelper.TokenWaterMarkTooltip, () => window.CourseWareCommitCommand.Execute(null))).ShowMessage);
            // Fetching SourcePath over HTTP must give back the uploaded bytes unchanged.
            Assert.Equal(File.ReadAllBytes(pdf), await new HttpClient().GetByteArrayAsync(choice.SourcePath));

            var courses = Resolve<ICourseService>();
            var work = (await Page<HomeWorkModel>(new HomeWorkPaging(), 1, 10, P("Name", "lesson__homework"))).Single();
            var ware = (await Page<CourseWareModel>(new CourseWarePaging(), 1, 10, P("Name", "used.pdf"))).Single();
            var comment = (await Page<MeToStudentCommentModel>(new MeToStudentCommentPaging(), 1, 10)).First();
            // The records are deleted before the equality check, so a failing comparison still
            // leaves nothing behind for other tests.
            Assert.True((await courses.DeleteHomeWork(new List<string> { work.Id })).Success);
            Assert.True((await courses.DeleteCourseWareById(ware.Id)).Success);
            Assert.True((await Resolve<ICommentService>().DeleteComment(comment.Id)).Success);
            Assert.Equal(new[] { url, choice.SourcePath, "课堂表现很好" }, new[] { work.UploadFileUrl, ware.FileUrl, comment.CommentContent });
        }

        [Fact]
        public async Task AChatTextReachesTheRoomUnderTheSendersName()
        {
            await EnterClass(Teacher, TeacherPassword, UserAccountType.Teacher, "k2", "L23");
            // ChatRoomViewModel.InitChatRoomSdk, its auth callback and SendPlainTextMessage, over LivingCore.
            var user = UserInfoProviderBase.CurrentUser.UserBaseInfo;
            var entered = new TaskCompletionSource<NIM.ResponseCode>();
            var received = new TaskCompletionSource<NIMChatRoom.Message>();
            NIMChatRoom.ChatRoomLoginDelegate login = (step, code, room, member) => entered.TrySetResult(code);
            NIMChatRoom.ChatRoomApi.ReceiveMessageDelegate receive = (room, message) => received.TrySetResult(message);
            LivingCore.InitChatRoom();
            LivingCore.SetLoginCallBack(login);
            LivingCore.SetRecivedMessagedCallBack(receive);
            try
            {
                // The same room number is used for auth, login, sending and leaving; the auth
                // callback logs in with the current user's avatar and real name.
                LivingCore.GetChatRoomAuth(10001, (code, auth) => LivingCore.ChatRoomLogin(10001, auth, user.avatar, user.realName));
                Assert.Equal(NIM.ResponseCode.kNIMResSuccess, await entered.Task);
                LivingCore.SendCustomMessage(10001, new CustomMessageModel<string> { MessageType = MessageType.PlainText, MessageContent = "请打开课本" });
                Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(10000)));
                // The sender nickname is compared to a fixed name, while the avatar is compared to
                // the logged-in user's own.
                Assert.Equal(new[] { "请打开课本", "王芳", user.avatar }, new[] { received.Task.Result.MessageAttachment, received.Task.Result.SenderNickName, received.Task.Result.SenderAvator });
            }
            finally
            {
                // Releasing the callbacks and leaving in finally keeps a failed assertion from
                // leaving handlers or a joined room for later tests.
                LivingCore.ReleaseLoginCallBack(login);
                LivingCore.ReleaseRecivedMessagedCallBack(receive);
                LivingCore.LeaveChatRoom(10001);
            }
        }

        [Fact]
        public async Task AfterClassAStudentRatesAndCommentsTheTeacher()
        {
            await EnterClass(Student, StudentPassword, UserAccountType.Student, "k2", "L23");
            var comment = new StudentCommentViewModel { Star = 4 };
            // Star is set but Content is empty, so this submit only sets ErrorInfo.
            comment.SubmitCommentCommand.Execute(null);
            Assert.Equal("评论内容不能为空！", comment.ErrorInfo);
            comment.Content = "讲解清楚";
            Assert.Equal("评论成功!", (await After(ConfigurationHelper.TokenWaterMarkTooltip, () => comment.SubmitCommentCommand.Execute(null))).ShowMessage);

            // The teacher logs in to read the comment from the receiving side, and it is deleted
            // before its content and star are compared.
            await LogIn(Teacher, TeacherPassword);
            var received = (await Page<StudentToMeCommentModel>(new StudentToMeCommentPaging(), 1, 10)).First();
            Assert.True((await Resolve<ICommentService>().DeleteComment(received.Id)).Success);
            Assert.Equal(new object[] { "讲解清楚", 4 }, new object[] { received.CommentContent, received.CommentStar });
        }
    }
}
