using System;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using MiroVan.IServices.Live;
using Xunit;
using static MiroVan.Tests.ApiHost;

namespace MiroVan.Tests
{
    /// <summary>
    /// The live room (LivingCore, NimTestViewModel, ChatRoomViewModel, the camera and setting view models) holds
    /// PresentationCore/PresentationFramework fields, which Mono cannot load: its jobs are followed through the code.
    /// </summary>
    public class LiveRoomTests
    {
        [Fact]
        public async Task TheClassDataNamesTheNumericRoomTheTeacherEnters()
        {
            await LogIn(Teacher, TeacherPassword);
            var ready = await Resolve<ILiveService>().GetReadyForClassData("L23", TakeClassType.FormalCourse);
            // NimTestViewModel names the video and whiteboard rooms by RoomId and the chat room by Convert.ToInt32(RoomId).
            Assert.Equal(10001, Convert.ToInt32(ready.Result.RoomId));
        }
    }
}
