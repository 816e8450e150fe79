/*
 * Calls the live and course services directly, first as a logged-in teacher and then as a student.
 * It covers class data for a lesson, a heartbeat and class end, user lookups, a tip-off and gifts.
 * The gift part reads the student's coin balance before and after giving g2 and expects a drop of
 * 10, then expects g3 to fail.
 */
using System.Linq;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using MiroVan.IServices.Course;
using MiroVan.IServices.Live;
using MiroVan.IServices.User;
using Xunit;
using static MiroVan.Tests.ApiHost;

namespace MiroVan.Tests
{
    public class LiveTests
    {
        [Fact]
        public async Task LiveClassReadyHeartbeatEndUsersTipOffAndGifts()
        {
            await LogIn(Teacher, TeacherPassword);
            var live = Resolve<ILiveService>();
            var courses = Resolve<ICourseService>();
            var ready = await live.GetReadyForClassData("L23", TakeClassType.FormalCourse);
            Assert.True(ready.Success, ready.Reason);
            Assert.Equal("L23", ready.Result.ChannlName);
            Assert.Equal(90, ready.Result.ClassTotalTime);

            // After the heartbeat, L32 must be the only Coursing lesson of k3, and after
            // TaskClassEnd that list must be empty.
            Assert.True((await live.LiveHeartBeat("L32")).Success);
            Assert.Equal(new[] { "L32" }, (await courses.GetCourseIteList("k3", CourseStatus.Coursing)).Result.Select(l => l.Id));
            Assert.True((await live.TaskClassEnd("L32", TakeClassType.FormalCourse)).Success);
            Assert.Empty((await courses.GetCourseIteList("k3", CourseStatus.Coursing)).Result);

            Assert.Equal("小明", (await live.GetStudentBriefInfoByUserId("s1")).Result.UserName);
            var agora = await live.GetStudentAgoraInfoUserInfo("1001");
            Assert.Equal("老师", agora.Result.UserTitle);
            Assert.True((await live.TipOffTeacher("L23", TipOffType.Swearing, "上课骂人")).Success);

            await LogIn(Student, StudentPassword);
            Assert.Equal(new[] { "鲜花", "奖杯", "火箭" }, (await live.GetGift()).Result.Select(g => g.Name));
            var coins = (int)(await Resolve<IUserService>().GetUserBaseInfoByAccessToken()).Result["monkeyCoin"];
            Assert.True((await live.GivingGift("g2", "t1")).Success);
            Assert.Equal(coins - 10, (int)(await Resolve<IUserService>().GetUserBaseInfoByAccessToken()).Result["monkeyCoin"]);
            Assert.False((await live.GivingGift("g3", "t1")).Success);
        }
    }
}
