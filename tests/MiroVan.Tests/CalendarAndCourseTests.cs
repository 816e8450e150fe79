/*
 * Drives the course view models as their views do, against the in-process server that
 * ApiHost.LogIn starts, and checks what they load or send. Tests that need
 * UserInfoProviderBase.CurrentUser call SignIn, which sets it after logging in; the others only
 * call LogIn. Commits and deletions are watched through ApiHost.After, which confirms any delete
 * popup and waits up to ten seconds for the next message on a token. Records are read back through
 * ApiHost.Page, the same PagingDataProvider path the list view models use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices;
using MiroVan.IServices.Course;
using MiroVan.Model.Course;
using MiroVan.Services.PagingStrategy;
using MiroVan.ViewModel.CommonView;
using MiroVan.ViewModel.CourseViewModel;
using MiroVan.ViewModel.UserControl;
using MiroVan.ViewModel.ViewModelHelper;
using Xunit;
using static MiroVan.Tests.ApiHost;

namespace MiroVan.Tests
{
    public class CalendarAndCourseTests
    {
        [Fact]
        public async Task CalendarLoadsFiveWeeksFromMondayAndNamesTheNearestClass()
        {
            await SignIn(Teacher, TeacherPassword, UserAccountType.Teacher);
            // DayOfWeek counts Sunday as 0, so (day + 6) % 7 is the number of days since Monday:
            // Wednesday (3) gives 9 % 7 = 2 days back, Sunday (0) gives 6, and Monday gives 0.
            var monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
            var calendar = new CurriculumViewModel();
            await calendar.GetTeacherCourseList(monday);
            // Every loaded lesson must fall within the 35 days (five weeks) from that Monday;
            // InRange includes both ends.
            Assert.All(calendar.CurriculumList, l => Assert.InRange(l.classTime.Value, monday, monday.AddDays(35)));
            // Assert.Subset takes the larger set first, so all four named lessons must be among
            // those loaded, and other lessons may be loaded as well.
            Assert.Subset(new HashSet<string>(calendar.CurriculumList.Select(l => l.id)), new HashSet<string> { "L32", "L24", "L11", "L25" });
            Assert.Equal("英语", calendar.ClosestCourse);
            Assert.Null(calendar.ButtonToolTips);
            var now = DateTime.Now;
            // MonthInfo spans this month and the next; AddMonths wraps the year, so in December
            // the expected text starts with 12 and ends with 1.
            Assert.Equal($"{now.Month}月-{now.AddMonths(1).Month}月", calendar.MonthInfo);
        }

        [Fact]
        public async Task CourseDetailsOfEarlierPagesStayCachedForTheirCards()
        {
            // Only the session is needed here, so LogIn is enough and no current user is set.
            await LogIn(Teacher, TeacherPassword);
            var courses = new CouseItemPaging();
            // Two pages of one course each with status 2. After both loads the cache still holds
            // k2 from page 1 next to k3 from page 2, in page order, so loading a later page does
            // not drop an earlier page's details.
            Assert.True((await courses.GetProviderPageingInfoAsync(1, 1, P("status", "2"))).Success);
            Assert.True((await courses.GetProviderPageingInfoAsync(2, 1, P("status", "2"))).Success);
            Assert.Equal(new[] { "k2", "k3" }, CourseDetailCache.CourseDetails.Select(d => d.Id));
        }

        [Fact]
        public void CourseDetailTabsOpenTheirPagesAtOneBreadcrumbLevel()
        {
            // The trail starts at the menu's entry, as the main window puts it.
            SiteMapStack.Current.AddToStack(new SiteInfo { SiteName = "课程管理", Level = SiteMapLevelType.Root });
            var detail = new CourseDetailViewModel();
            // Tab 1 opens the student manager page and tab 2 the class record page; each sets
            // TitlebarFrameSource.
            detail.TitleBarCommand.Execute(1);
            Assert.Equal("../CommonView/StudentManager.xaml", detail.TitlebarFrameSource);
            detail.TitleBarCommand.Execute(2);
            Assert.Equal("../CourseManager/ClassRecord.xaml", detail.TitlebarFrameSource);
            // The record tab's name ends the trail and the student tab's name is gone, so a tab
            // replaces the entry at its level instead of stacking beside it.
            Assert.Equal("课程记录", SiteMapStack.Current.GetMapNameList().Last());
            Assert.DoesNotContain("学员", SiteMapStack.Current.GetMapNameList());
        }

        [Fact]
        public async Task UploadedHomeWorkAndCourseWareAreCommittedWithTheirWholeAddresses()
        {
            await SignIn(Teacher, TeacherPassword, UserAccountType.Teacher);
            // The name contains the filter text unit_2, which finds both records below, and the
            // double underscore must survive into the homework name.
            var file = Path.Combine(TestHost.WorkDir, "unit_2__words.docx");
            File.WriteAllText(file, "words");
            var oss = await AliOssHelper.CreateAliOssHelperSingleton();
            // CommentContent becomes the homework's description, as the last assertion checks.
            var popup = new UploadPopupViewModel("k2", "L22", 2) { CommentContent = "背诵单词" };
            var urls = new List<string>();
            // One simulated upload per panel; the assertion on urls expects two, the homework file
            // and then the courseware file.
            foreach (var panel in popup.FileUploadingPanelViewModels)
            {
                // What FileUploadingPanelViewModel.UploadAction does once its (WPF) OpenFileDialog has given the file.
                Raise(panel, "OnOnUploadStarted");
                // The recorded URL is the base address, then /files/, then the key the OSS helper
                // returns. The committed records must keep this whole address, not only the key.
                urls.Add($"{ConfigurationHelper.RequestBaseUrl}/files/" + await oss.UploadFileAsync("t1", file, "k2", null, new CancellationTokenSource()));
                // The completion handler gets the panel's button name and the URL joined by one
                // underscore.
                Raise(panel, "OnOnUploadCompleted", $"{panel.ButtonName}_{urls.Last()}");
            }

            // After registers before the commit runs, so the tooltip cannot be sent before anyone
            // listens for it.
            Assert.Equal("上传成功!", (await After(ConfigurationHelper.TokenWaterMarkTooltip, () => popup.CommitCommand.Execute(null))).ShowMessage);
            var work = (await Page<HomeWorkModel>(new HomeWorkPaging(), 1, 10, P("Name", "unit_2"))).Single();
            var ware = (await Page<CourseWareModel>(new CourseWarePaging(), 1, 10, P("Name", "unit_2"))).Single();
            var courses = Resolve<ICourseService>();
            // Both records are deleted before the comparisons, so they are gone even when a later
            // assertion fails.
            Assert.True((await courses.DeleteHomeWork(new List<string> { work.Id })).Success);
            Assert.True((await courses.DeleteCourseWareById(ware.Id)).Success);
            Assert.Equal(urls, new[] { work.UploadFileUrl, ware.FileUrl });
            Assert.Equal(new[] { "unit_2__words", "背诵单词" }, new[] { work.HomeWorkName, work.Description });
        }

        /// <summary>
        /// GetMethod returns null for a name that does not match a non-public instance method, so a
        /// renamed handler makes this call throw instead of being skipped.
        /// </summary>
        private static void Raise(FileUploadingPanelViewModel panel, string method, params object[] args) =>
            typeof(FileUploadingPanelViewModel).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, args);

        [Fact]
        public async Task HomeWorkIsDeletedOnThePlatformOnceTheDeletionIsConfirmed()
        {
            await SignIn(Teacher, TeacherPassword, UserAccountType.Teacher);
            // The homework is created through the service, so the view model's list is known to
            // contain a row with this name.
            Assert.True((await Resolve<ICourseService>().UploadHomeWork("k3", "L32", "预习报告", "预习第二课", "/files/work/h9.docx", 2)).Success);
            var homeWork = new HomeWorkViewModel();
            await homeWork.InitData(10);
            InformationPopupViewModel confirmation = null;
            // The delete command only asks for confirmation. This handler keeps the popup view
            // model instead of confirming it, so the test decides when the deletion runs.
            Messenger.Default.Register<MessengerTransmissionModel>(this, ConfigurationHelper.TokenDeletePopup, m => confirmation = (InformationPopupViewModel)m.TransmissionData);
            homeWork.HomeWorkPanelViewModel.Single(p => p.HomeWorkModel.HomeWorkName == "预习报告").DeleteCommand.Execute(null);
            // Unregistering here keeps this handler from catching the popups of later steps.
            Messenger.Default.Unregister(this);

            // Committing the kept popup runs the deletion, and After waits for its tooltip.
            Assert.Equal("删除成功!", (await After(ConfigurationHelper.TokenWaterMarkTooltip, () => confirmation.CommitCommand.Execute(null))).ShowMessage);
            Assert.DoesNotContain("预习报告", (await Page<HomeWorkModel>(new HomeWorkPaging(), 1, 10)).Select(w => w.HomeWorkName));
        }
    }
}
