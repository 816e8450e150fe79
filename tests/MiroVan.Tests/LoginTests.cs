/*
 * Exercises the log-in window's view model and the site-map breadcrumb. LogInFromTheWindow listens
 * on TokenWhenLoginSuccess around Login, so a null result means no main window was requested. The
 * tests save the teacher's credentials and check that a new view model offers them. They check the
 * failure messages and that CurrentUser stays null. They push breadcrumb entries, click them, and
 * check what the main frame receives and what trail is left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices;
using MiroVan.ViewModel;
using MiroVan.ViewModel.CourseViewModel;
using MiroVan.ViewModel.ViewModelHelper;
using Xunit;
using static MiroVan.Tests.ApiHost;

namespace MiroVan.Tests
{
    public class LoginTests
    {
        /// <summary>Logs in as the log-in window does; returns the account type whose main window it is told to open.</summary>
        private static async Task<object> LogInFromTheWindow(UserLoginViewModel login)
        {
            object opened = null;
            // A fresh object is the recipient, so Unregister removes only this handler.
            var window = new object();
            Messenger.Default.Register<MessengerTransmissionModel>(window, ConfigurationHelper.TokenWhenLoginSuccess, m => opened = m.TransmissionData);
            // The message must arrive while Login is awaited; one sent after it returns is missed,
            // since the handler is removed right away.
            await login.Login();
            Messenger.Default.Unregister(window);
            return opened;
        }

        [Fact]
        public async Task TeacherAndStudentLogInToTheirWindowAndTheSavedAccountIsOfferedAtTheNextStart()
        {
            await LogIn(Student, StudentPassword);
            // The service checks and writes Config\UserLoginInfo.xml (on Linux a name with a backslash) and
            // loads it through a file URI (Config/UserLoginInfo.xml): on Windows both are one file.
            var saved = ConfigurationHelper.UserInfoSavePath;
            // Both paths are reset to an empty SystemConfig so the save starts from a known file,
            // whichever one is used.
            File.WriteAllText(saved, "<SystemConfig />");
            File.WriteAllText(new Uri(saved).LocalPath, "<SystemConfig />");
            var first = new UserLoginViewModel();
            first.UserLogin.UserName = Teacher;
            first.UserLogin.Password = TeacherPassword;
            first.UserLogin.IsSavePwd = true;
            Assert.Equal(UserAccountType.Teacher, await LogInFromTheWindow(first));
            Assert.Equal("王老师", UserInfoProviderBase.CurrentUser.UserBaseInfo.nickName);
            // Saving can finish after Login returns, so the file is polled for up to 5 seconds
            // until it ends with the closing tag.
            for (var i = 0; i < 50 && !File.ReadAllText(saved).TrimEnd().EndsWith("</SystemConfig>"); i++) await Task.Delay(100);

            // The view model reads the saved credentials when constructed, which is why the fields
            // still match after both files are deleted.
            var next = new UserLoginViewModel();
            File.Delete(saved);
            File.Delete(new Uri(saved).LocalPath);
            Assert.Equal(Teacher, next.UserLogin.UserName);
            Assert.Equal(TeacherPassword, next.UserLogin.Password);

            next.UserLogin.UserName = Student;
            next.UserLogin.Password = StudentPassword;
            Assert.Equal(UserAccountType.Student, await LogInFromTheWindow(next));
            Assert.Equal(UserAccountType.Student, UserInfoProviderBase.CurrentUser.UserType);
        }

        [Fact]
        public async Task AWrongPasswordShowsTheServersReasonAndAnEmptyAccountIsRefusedBeforeAnyRequest()
        {
            await LogIn(Teacher, TeacherPassword);
            // CurrentUser is cleared after the helper's log-in so the asserts below show that a
            // failed log-in sets no user.
            UserInfoProviderBase.CurrentUser = null;
            var login = new UserLoginViewModel();
            login.UserLogin.UserName = Teacher;
            login.UserLogin.Password = "wrong";
            Assert.Null(await LogInFromTheWindow(login));
            Assert.Equal("账号或密码错误", login.ErrorInfo);
            Assert.Null(UserInfoProviderBase.CurrentUser);

            login.UserLogin.UserName = "";
            Assert.Null(await LogInFromTheWindow(login));
            Assert.Equal("请您输入账号后登录", login.ErrorInfo);
            Assert.Null(UserInfoProviderBase.CurrentUser);
        }

        [Fact]
        public void TheMainFrameReceivesTheClickedBreadcrumbAndTheTrailReturnsToItsLevel()
        {
            SiteInfo Site(string name, string url, SiteMapLevelType level) =>
                new SiteInfo { SiteName = name, SiteUrl = url, Level = level, MessengerToken = ConfigurationHelper.MainFrameToken };
            var frame = new List<SiteInfo>();
            // frame.Add records every SiteInfo sent on the main-frame token, that is, each page
            // the frame is told to show.
            Messenger.Default.Register<SiteInfo>(frame, ConfigurationHelper.MainFrameToken, frame.Add);
            var stack = SiteMapStack.Current;
            // The trail from the menu's entry on (other tests leave entries of their own below it).
            string[] Trail() => stack.GetMapNameList().SkipWhile(name => name != "课程管理").ToArray();
            // The menu, a course-state tab and a course card, as the main window, CourseManagerViewModel and
            // CoursePanelListViewModel push them; then the course detail tabs.
            stack.AddToStack(Site("课程管理", "Views/CourseManager/MainCoursePage.xaml", SiteMapLevelType.Root));
            stack.AddToStack(Site("待上课", "Views/CourseManager/MainCoursePage.xaml", SiteMapLevelType.TitleBarLevel));
            var course = Site("数学", "Views/CourseManager/CourseDetail.xaml", SiteMapLevelType.Second);
            stack.AddToStack(course);
            var detail = new CourseDetailViewModel();
            // Selecting tab 1 and then tab 2 leaves a single tab entry, the last one selected,
            // after the course.
            detail.OnTitleBarSelected(1);
            detail.OnTitleBarSelected(2);
            Assert.Equal(new[] { "课程管理", "待上课", "数学", "课程记录" }, Trail());

            stack.OnClickedNotify("数学");
            // The frame holds only the clicked course, so neither AddToStack nor the tab
            // selections sent anything on this token.
            Assert.Same(course, frame.Single());
            // The course detail page opens on its first tab.
            new CourseDetailViewModel().OnTitleBarSelected(0);
            Assert.Equal(new[] { "课程管理", "待上课", "数学", "课程详情" }, Trail());

            // Clicking the root trims the trail to the root alone and sends the root's page to the
            // frame last.
            stack.OnClickedNotify("课程管理");
            Messenger.Default.Unregister(frame);
            Assert.Equal("Views/CourseManager/MainCoursePage.xaml", frame.Last().SiteUrl);
            Assert.Equal(new[] { "课程管理" }, Trail());
        }
    }
}
