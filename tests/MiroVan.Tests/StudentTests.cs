/*
 * Drives the student main window view model after a student sign-in. The tests cover filling the
 * week's lesson calendar, offering the class in progress when Start Class runs, and the popups
 * shown when the tokens have expired or no class is under way. Each test builds a fresh view model
 * through StudentWindow, which signs in before constructing it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using MiroVan.ViewModel;
using MiroVan.ViewModel.UserControl;
using Xunit;
using static MiroVan.Tests.ApiHost;

namespace MiroVan.Tests
{
    /// <summary>
    /// StudentMainWindow's jobs through StudentMainWindowViewModel up to the chosen class. StartClass
    /// (Application.Current.Properties, then LivingCore) needs PresentationFramework/PresentationCore,
    /// absent under Mono, so the start is followed through the code.
    /// </summary>
    public class StudentTests
    {
        [Fact]
        public async Task TheCalendarHoldsTheStudentsLessonsFromMonday()
        {
            var window = await StudentWindow();
            // Steps back to this week's Monday. On a Wednesday (3), (3 + 6) % 7 = 2 days back; on
            // a Sunday (0), 6 days back; on a Monday, 0.
            var monday = DateTime.Today.AddDays(-((int)DateTime.Today.DayOfWeek + 6) % 7);
            await window.GetTeacherCourseList(monday);
            Assert.All(window.CurriculumList, l => Assert.True(l.classTime >= monday));
            // Lessons already past are filtered out against DateTime.Now; the rest must appear in
            // exactly this order.
            Assert.Equal(new[] { "L32", "L24", "L25" }, window.CurriculumList.Where(l => l.classTime > DateTime.Now).Select(l => l.id));
            Assert.Equal("物理", window.CurriculumList.Single(l => l.id == "L32").subjectName);
        }

        [Fact]
        public async Task TheClassInProgressIsOfferedForChoice()
        {
            var window = await StudentWindow();
            await After(ConfigurationHelper.TokenStudentClassChoosing, () => window.StartClassCommand.Execute(null));
            var offered = window.ClassChoosingViewModels.Single();
            Assert.Equal(new[] { "L23", "初一英语阅读" }, new[] { offered.Id, offered.CourseName });
            // Only the shape is checked, two clock times such as 09:00 - 09:45, not the times
            // themselves.
            Assert.Matches(@"^\d\d:\d\d - \d\d:\d\d$", offered.ClassTimeSpan);
        }

        [Fact]
        public async Task TheStudentIsToldWhyThereIsNothingToChoose()
        {
            var window = await StudentWindow();
            // With the tokens expired, Start Class ends in the information popup rather than in a
            // list to choose from.
            Server.ExpireTokens(true);
            var popup = (InformationPopupViewModel)(await After(ConfigurationHelper.StudentTokenPopupInfo, () => window.StartClassCommand.Execute(null))).TransmissionData;
            Assert.Equal("登录状态过期，或被踢下线，请重新登录", popup.InfomationText);

            // A fresh log-in makes the tokens valid again, so the next popup gives the other
            // reason: no class is running.
            await LogIn(Teacher, TeacherPassword);
            popup = (InformationPopupViewModel)(await After(ConfigurationHelper.StudentTokenPopupInfo, () => window.StartClassCommand.Execute(null))).TransmissionData;
            Assert.Equal("当前没有正在上的课程！", popup.InfomationText);
            Assert.True(popup.IsOpen);
            // Committing the popup is what closes it.
            popup.CommitCommand.Execute(null);
            Assert.False(popup.IsOpen);
        }

        /// <summary>Logs in as the student and sets the current user as the log-in does.</summary>
        private static async Task<StudentMainWindowViewModel> StudentWindow()
        {
            await SignIn(Student, StudentPassword, UserAccountType.Student);
            return new StudentMainWindowViewModel();
        }
    }
}
