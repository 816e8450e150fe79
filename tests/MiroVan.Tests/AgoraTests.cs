/*
 * Checks device, test, channel and signalling behaviour through events raised on callback threads.
 * Each event handler pushes into a BlockingCollection, and Take waits for one item or fails.
 * Engines are disposed through using, and signal engines are released in finally, so native state
 * does not carry over between tests. Two-engine tests join the same channel name so that each
 * engine raises events about the other.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using AgroaInvoke;
using AgroaInvoke.Signal;
using Xunit;

namespace MiroVan.Tests
{
    /// <summary>
    /// AgroaInvoke's engine, callback containers and signalling on the native stand-in stubs/AgroaDll.
    /// </summary>
    public class AgoraTests
    {
        /// <summary>
        /// Callbacks arrive on other threads, and five seconds bounds each wait so that a missing
        /// event fails the test instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        private static AgoraEngine NewEngine()
        {
            var engine = new AgoraEngine("app");
            // Initialize returns 0 on success, and every test needs an initialized engine.
            Assert.Equal(0, engine.Initialize());
            return engine;
        }

        private static T Take<T>(BlockingCollection<T> events)
        {
            // TryTake blocks for up to Wait, so the message "no callback" marks an event that
            // never fired.
            Assert.True(events.TryTake(out var item, Wait), "no callback");
            return item;
        }

        [Fact]
        public void AudioDevicesAndVolumesAreListedChosenAndKept()
        {
            using (var engine = NewEngine())
            {
                var playback = engine.GetPlaybackDevice();
                var recording = engine.GetRecordingDevice();
                Assert.Equal(2, playback.Count);
                Assert.Equal(2, recording.Count);
                // The current playback device must be one of the listed device IDs.
                Assert.Contains(engine.GetCurrentPlayBackDevice(), playback.Keys);

                Assert.Equal(0, engine.SetPlaybackDevice(playback.Keys.Last()));
                Assert.Equal(0, engine.SetRecordingDevice(recording.Keys.Last()));
                Assert.Equal(0, engine.SetPlaybackDeviceVolume(80));
                Assert.Equal(0, engine.SetRecordingVolume(120));

                // The chosen devices and volumes must still be reported after the audio manager
                // handle is released, which shows they are kept on the engine.
                engine.ReleaseAudioManagerIntptr();
                Assert.Equal(playback.Keys.Last(), engine.GetCurrentPlayBackDevice());
                Assert.Equal(recording.Keys.Last(), engine.GetCurrentRecordingDevice());
                // The volume set earlier, 80, comes back unchanged, and so does the recording
                // volume of 120.
                Assert.Equal(80, engine.GetPlayBackDeviceVolumn());
                Assert.Equal(120, engine.GetRecordingDeviceVolumn());
            }
        }

        [Fact]
        public void LastmileTestReportsQualityUntilDisabled()
        {
            using (var engine = NewEngine())
            {
                var qualities = new BlockingCollection<int>();
                // The handler disables the test on its first report, so exactly one quality value
                // should arrive.
                engine.AgroaEventHandler.LastmileQualityEventInstance = q =>
                {
                    qualities.Add(q);
                    engine.DisableLastmileTest();
                };
                Assert.Equal(0, engine.EnableLastmileTest());

                // The reported quality must lie between 1 and 6 inclusive.
                Assert.InRange(Take(qualities), 1, 6);
                // No second report may arrive within 1.5 s after the test was disabled.
                Assert.False(qualities.TryTake(out _, TimeSpan.FromSeconds(1.5)));
            }
        }

        [Fact]
        public void EchoTestReportsTheRecordedVolumeWhileItRuns()
        {
            using (var engine = NewEngine())
            {
                var volumes = new BlockingCollection<int>();
                // Only the total volume, the third argument, is recorded for each indication.
                engine.AgroaEventHandler.AudioVolumeIndicationEventInstance = (speakers, count, total) => volumes.Add(total);
                engine.SetRecordingVolume(120);
                // The indication runs every 50 ms with a smoothing value of 3, and it must be
                // enabled before the echo test for readings to arrive.
                engine.EnableAudioVolumeIndication(50, 3);
                Assert.Equal(0, engine.StartEchoTest());
                // The first reading equals the recording volume set just above, 120.
                Assert.Equal(120, Take(volumes));

                engine.MuteLocalAudioStream(true);
                // Readings are drained until one reports 0, which shows that muting the local
                // stream silences the echo. Take fails the test if no 0 comes within Wait.
                while (Take(volumes) != 0) { }

                engine.DisableAudioVolumeIndication();
                engine.StopEchoTest();
                // Readings already queued are drained, and after that, 300 ms without any new
                // reading shows that the indication stopped.
                while (volumes.TryTake(out _, 200)) { }
                Assert.False(volumes.TryTake(out _, 300));
            }
        }

        [Fact]
        public void EnginesInOneChannelSeeEachOthersVideoAndLeaving()
        {
            using (var teacher = NewEngine())
            using (var student = NewEngine())
            {
                var joined = new BlockingCollection<string>();
                var frames = new BlockingCollection<Tuple<uint, int, int>>();
                var offline = new BlockingCollection<uint>();
                var apis = new BlockingCollection<string>();
                teacher.AgroaEventHandler.JoinChannelSuccessInstance = (channel, uid, elapsed) => joined.Add(channel + ":" + uid);
                teacher.AgroaEventHandler.FirstRemoteVideoDecodedInstance = (uid, w, h, elapsed) =>
                {
                    // The remote view is bound from inside the decode callback, with the uid the
                    // callback reports.
                    teacher.SetupRemoteVideo(new IntPtr(7), RenderMode.RenderMode_Fit, uid);
                    frames.Add(Tuple.Create(uid, w, h));
                };
                teacher.AgroaEventHandler.UserOfflineInstance = (uid, reason) => offline.Add(uid);
                teacher.AgroaEventHandler.ApiCallExecutedEventInstance = (api, err) => apis.Add(api);

                teacher.SetChannelProfile(CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_LIVE_BROADCASTING);
                teacher.SetClientRole(CLIENT_ROLE_TYPE.CLIENT_ROLE_BROADCASTER, null);
                // The teacher joins with uid 1, and the join callback reports the channel and uid
                // as "class-1:1".
                Assert.Equal(0, teacher.JoinChannel("", "class-1", "", 1));
                Assert.Equal("class-1:1", Take(joined));

                student.SetChannelProfile(CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_LIVE_BROADCASTING);
                student.SetClientRole(CLIENT_ROLE_TYPE.CLIENT_ROLE_BROADCASTER, null);
                student.SetVideoProfile(VIDEO_PROFILE_TYPE.VIDEO_PROFILE_480P, false);
                student.JoinChannel("", "class-1", "", 2);
                // The student has joined but has not enabled video, so the teacher must decode no
                // frame within 300 ms.
                Assert.False(frames.TryTake(out _, 300));
                student.EnableVideo();
                // Once video is on, the first frame comes from uid 2 at 640×480, the size of the
                // 480P profile set above.
                Assert.Equal(Tuple.Create(2u, 640, 480), Take(frames));
                // A custom profile of 1920×1080 at 15 fps and 900 kbps is accepted with 0.
                Assert.Equal(0, student.SetVideoProfileEx(1920, 1080, 15, 900));

                Assert.Equal(0, teacher.StartScreenCapture(IntPtr.Zero));
                // Starting screen capture is reported through the API-executed callback under this
                // API name.
                Assert.Equal("che.video.start_screen_capture", Take(apis));
                student.LeaveChannel();
                // The student leaving makes the teacher see uid 2 go offline.
                Assert.Equal(2u, Take(offline));
            }
        }

        [Fact]
        public void SignalMessagesReachTheChannelOnceLoggedInAndJoined()
        {
            var teacher = new AgoraSignalEngine("app");
            var student = new AgoraSignalEngine("app");
            try
            {
                var sent = new BlockingCollection<string>();
                var failed = new BlockingCollection<int>();
                var joined = new BlockingCollection<string>();
                var received = new BlockingCollection<string>();
                var container = teacher.AgoraSignalCallBackContainer;
                container.MessageSendSuccessEventInstance = (id, size) => sent.Add(id);
                container.MessageSendErrorEventInstance = (id, size, code) => failed.Add(code);
                // Logging in joins the channel from the success callback, so joining always
                // follows a completed log-in.
                container.LoginSuccessEventInstance = (uid, fd) => teacher.ChannelJoin("class-1");
                container.ChannelJoinedEventInstance = (channel, size) => joined.Add(channel);
                container.ChannelUserJoinedEventInstance = (account, size, uid) => joined.Add(account);
                student.AgoraSignalCallBackContainer.LoginSuccessEventInstance = (uid, fd) => student.ChannelJoin("class-1");
                student.AgoraSignalCallBackContainer.MessageChannelReceiveEventInstance =
                    (channel, cs, account, asz, uid, msg, ms) => received.Add($"{channel}/{account}/{msg}");

                // Sending before any log-in must fail with a non-zero error code.
                teacher.MessageChannelSend("class-1", "early", "m0");
                Assert.NotEqual(0, Take(failed));

                teacher.Login("7", "token");
                // The teacher's own join is reported with the channel name.
                Assert.Equal("class-1", Take(joined));
                student.Login("8", "token");
                // The student's later join reaches the teacher as a user-joined event carrying
                // account "8".
                Assert.Equal("8", Take(joined));
                teacher.MessageChannelSend("class-1", "hello+class", "m1");
                Assert.Equal("m1", Take(sent));
                // The payload arrives as channel/account/message, and the plus sign survives
                // unchanged.
                Assert.Equal("class-1/7/hello+class", Take(received));
                teacher.MessageChannelSend("class-1", "同学们好", "m2");
                Assert.Equal("m2", Take(sent));
                // Non-ASCII text arrives intact as well.
                Assert.Equal("class-1/7/同学们好", Take(received));
            }
            finally
            {
                // Both engines are released even when an assertion fails.
                teacher.ReleaseEngine();
                student.ReleaseEngine();
            }
        }
    }
}
