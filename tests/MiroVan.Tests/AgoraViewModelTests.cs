/*
 * Runs the teacher's chat view model against a second signalling engine that acts as a student in
 * lesson L23. The teacher signs in and the lesson is prepared through EngineProvider. The student
 * logs in and joins from its callbacks, and the test then watches both directions: what the view
 * model sends, and what it publishes on the messenger for display.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Web;
using AgroaInvoke.Signal;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.ViewModel.LiveRoom;
using MiroVan.ViewModel.UserControl;
using Xunit;
using static MiroVan.Tests.ApiHost;

namespace MiroVan.Tests
{
    /// <summary>
    /// The Agora room's view models on the native stand-in stubs/AgroaDll, with a second engine as the
    /// remote peer. Only the signalling chat runs under Mono: the others hold or touch WPF types.
    /// </summary>
    public class AgoraViewModelTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        private static T Take<T>(BlockingCollection<T> items)
        {
            Assert.True(items.TryTake(out var item, Wait), "nothing came");
            return item;
        }

        /// <summary>
        /// Polls up to 50 times at 100 ms intervals, then asserts, for state that is set on
        /// callback threads.
        /// </summary>
        private static async Task Until(Func<bool> done)
        {
            for (var i = 0; i < 50 && !done(); i++) await Task.Delay(100);
            Assert.True(done());
        }

        [Fact]
        public async Task ChatSendsToTheLessonChannelAndNamesAStudentOnceLookedUp()
        {
            await SignIn(Teacher, TeacherPassword, UserAccountType.Teacher);
            // Preparing lesson L23 as a formal course must return an empty string, which the test
            // treats as success.
            Assert.Equal("", await EngineProvider.ReadyToOpenClass("L23", TakeClassType.FormalCourse));

            var student = new AgoraSignalEngine("app");
            var joined = new BlockingCollection<string>();
            var heard = new BlockingCollection<string>();
            var shown = new BlockingCollection<UserMessageViewModel>();
            var owner = new object();
            student.AgoraSignalCallBackContainer.LoginSuccessEventInstance = (uid, fd) => student.ChannelJoin("L23");
            student.AgoraSignalCallBackContainer.ChannelJoinedEventInstance = (channel, size) => joined.Add(channel);
            student.AgoraSignalCallBackContainer.ChannelUserJoinedEventInstance = (account, size, uid) => joined.Add(account);
            student.AgoraSignalCallBackContainer.MessageChannelReceiveEventInstance =
                (channel, cs, account, asz, uid, msg, ms) => heard.Add(account + ":" + HttpUtility.UrlDecode(msg));
            // The view model announces each received chat message on the messenger under this
            // token, and the test collects them.
            Messenger.Default.Register<MessengerTransmissionModel>(owner, ConfigurationHelper.TokenReciveSignalMessage,
                m => shown.Add((UserMessageViewModel)m.TransmissionData));
            try
            {
                student.Login("2001", "token");
                Assert.Equal("L23", Take(joined));

                var chat = new ChatRoomViewModel();
                // Creating the chat view model makes the teacher join the channel, and the student
                // sees this as account "0".
                Assert.Equal("0", Take(joined));
                chat.MessageText = " 同学们 好 ";
                chat.SendMessageCommand.Execute(null);
                // The surrounding spaces are trimmed and the inner one is kept, so " 同学们 好 "
                // arrives as "同学们 好".
                Assert.Equal("0:同学们 好", Take(heard));
                // The input box is cleared after the message is sent.
                Assert.Equal("", chat.MessageText);
                await Until(() => chat.ToolTip?.Contains("消息发送成功") == true);

                // An unknown sender shows at once without a name, which the profile look-up fills in.
                student.MessageChannelSend("L23", HttpUtility.UrlEncode("老师 好"), "m1");
                var first = Take(shown);
                Assert.Equal("老师 好", first.Message);
                // The name is filled in later on the same object, so the test polls it.
                await Until(() => first.UserName == "小明");
                Assert.Equal("学生", first.UserTitle);

                student.MessageChannelSend("L23", "again", "m2");
                // A later message from the same account carries the name as soon as it is shown.
                Assert.Equal("小明", Take(shown).UserName);
            }
            finally
            {
                // The messenger handler and both engines are released even when an assertion
                // fails.
                Messenger.Default.Unregister(owner);
                student.ReleaseEngine();
                EngineProvider.ReleaseAgoraSignalEngine();
            }
        }
    }
}
