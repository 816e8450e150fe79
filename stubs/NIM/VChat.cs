// Plain stand-in for the NIM SDK's video chat (VChatAPI), its devices (DeviceAPI) and the
// whiteboard data channel (NIM.NIMRts.RtsAPI), which need the vendor's native libraries, media
// servers and real devices. Rooms are created and joined, devices start and the whiteboard
// connects with the codes the callers treat as success; the started camera delivers blank frames
// to the capture callback; no other media flows. Whiteboard data sent on a
// session reaches, in order, the receive handler of every other session joined to the same
// conference in this process, with the sender's account as uid, as the SDK's server relays it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace NIM
{
    public delegate void nim_vchat_opt_cb_func(bool ret, int code, string jsonExtension, IntPtr userData);
    public delegate void nim_vchat_opt2_cb_func(int code, long channelId, string jsonExtension, IntPtr userData);

    public enum NIMVideoChatMode { kNIMVideoChatModeAudio = 1, kNIMVideoChatModeVideo = 2 }
    public enum NIMVChatVideoQuality { kNIMVChatVideoQualityNormal, kNIMVChatVideoQualityLow, kNIMVChatVideoQualityMedium, kNIMVChatVideoQualityHigh }
    public enum NIMVChatVideoFrameRate { kNIMVChatVideoFrameRateNormal, kNIMVChatVideoFrameRate5, kNIMVChatVideoFrameRate10, kNIMVChatVideoFrameRate15 }
    public enum NIMVChatControlType { kNIMTagControlOpenAudio = 1, kNIMTagControlCloseAudio, kNIMTagControlOpenVideo, kNIMTagControlCloseVideo }
    public enum NIMVChatTransmisson { kNIMVChatTransIn = 0, kNIMVChatTransOut = 1 }
    public enum NIMVChatConnectErrorCode
    {
        kNIMVChatConSuccess, kNIMVChatConLogout, kNIMVChatConLinkDied, kNIMVChatConStartFailed, kNIMVChatConErrorTimeOut,
        kNIMVChatConErrorWrongRoomMode, kNIMVChatConErrorNotRtmpRole, kNIMVChatConErrorBeyondMaxLimit, kNIMVChatConErrorAlreadyZhubo,
        kNIMVChatConErrorWrongMutipiParam, kNIMVChatConErrorInvalidParam, kNIMVChatConErrorDesKey, kNIMVChatConErrorUnknown,
        kNIMVChatConErrorServerInternal, kNIMVChatConErrorSenderFailed, kNIMVChatConNotifyLinkDied,
        kNIMVChatConNotifyIncompatibleLowVersion, kNIMVChatConNotifyIncompatibleHighVersion
    }
    public enum NIMDeviceType { kNIMDeviceTypeAudioIn, kNIMDeviceTypeAudioOut, kNIMDeviceTypeAudioOutChat, kNIMDeviceTypeVideo }

    public class NIMJoinRoomJsonEx
    {
        public int BypassRtmp { get; set; }
        public int CustomAudio { get; set; }
        public int CustomVideo { get; set; }
        public int VideoQuality { get; set; }
        public string RtmpUrl { get; set; }
        public string SessionId { get; set; }
    }

    public class NIMVChatCustomVideoJsonEx { public int VideoSubType { get; set; } }
    public class NIMVChatCustomAudioJsonEx { public int SampleBit { get; set; } public int SampleRate { get; set; } }
    public class NIMCustomVideoDataInfo { public int VideoSubType { get; set; } }
    public class NetDetectResult { public int Loss { get; set; } public int RTTAvg { get; set; } public int RTTMdev { get; set; } }

    public class NIMVChatSessionStatus
    {
        public Action<long, int, string> onSessionNetStatus;
        public Action<long, string, int> onSessionPeopleStatus;
        public Action<long, int, string, string> onSessionConnectNotify;
    }

    public class NIMDeviceInfo
    {
        public string Name { get; set; }
        public string Path { get; set; }
    }

    public class NIMDeviceInfoList
    {
        public List<NIMDeviceInfo> DeviceList { get; set; }
    }

    public static class VChatAPI
    {
        private static long _channelId;
        private static bool _audioMuted;

        internal static void Answer(nim_vchat_opt_cb_func cb, string json = "") => ClientAPI.Later(() => cb?.Invoke(true, 200, json, IntPtr.Zero));

        public static bool Init(string serverSettingPath = "") => ClientAPI.SdkInitialized;

        /// <summary>Reports a loss-free, fast line.</summary>
        public static int DetectNetwork(string jsonExtension, nim_vchat_opt_cb_func cb)
        {
            Answer(cb, "{\"Loss\":0,\"RTTAvg\":30,\"RTTMdev\":5}");
            return 200;
        }

        /// <summary>
        /// The channel id here is only a counter in this process, starting at 1, unlike the SDK,
        /// whose ids come from its server.
        /// </summary>
        public static void CreateRoom(string roomName, string custom, string jsonExtension, nim_vchat_opt2_cb_func cb) =>
            ClientAPI.Later(() => cb?.Invoke(200, ++_channelId, "", IntPtr.Zero));

        public static bool JoinRoom(NIMVideoChatMode mode, string roomName, NIMJoinRoomJsonEx option, nim_vchat_opt2_cb_func cb)
        {
            // The room name and option are ignored in this stub. The id passed back is the one
            // from the last CreateRoom, or 0 if none has been made yet.
            ClientAPI.Later(() => cb?.Invoke(200, _channelId, "", IntPtr.Zero));
            return true;
        }

        /// <summary>
        /// These three calls report success but change nothing in this stub.
        /// </summary>
        public static void SetFrameRate(NIMVChatVideoFrameRate rate, string jsonExtension, nim_vchat_opt_cb_func cb) => Answer(cb);
        public static void SetVideoQuality(NIMVChatVideoQuality quality, string jsonExtension, nim_vchat_opt_cb_func cb) => Answer(cb);
        public static void SetMemberInBlackList(string uid, bool add, bool audio, string jsonExtension, nim_vchat_opt_cb_func cb) => Answer(cb);
        /// <summary>
        /// The handlers given here are never called in this stub, so no net, people or connect
        /// notices ever arrive.
        /// </summary>
        public static void SetSessionStatusCb(NIMVChatSessionStatus status) { }
        /// <summary>
        /// End does nothing here, so a started camera keeps delivering frames until EndDevice is
        /// called for the video type.
        /// </summary>
        public static void End(string jsonExtension = "") { }
        public static bool GetAudioMuteEnabled() => _audioMuted;
        public static void SetAudioMute(bool muted) => _audioMuted = muted;
        public static bool SetMode(NIMVideoChatMode mode) => true;
        public static bool ChatControl(long channelId, NIMVChatControlType type) => true;
    }

    public static class DeviceAPI
    {
        public delegate void StartDeviceResultHandler(NIMDeviceType type, bool ret);
        public delegate void VideoDataHandler(ulong time, IntPtr data, uint size, uint width, uint height, string jsonExtension);
        public delegate void AudioDataHandler(ulong time, IntPtr data, uint size, int rate);

        /// <summary>
        /// The volume settings are only stored in this stub and reach no device.
        /// </summary>
        public static byte AudioCaptureVolumn { get; set; } = 255;
        public static byte AudioPlayVolumn { get; set; } = 255;
        public static bool AudioCaptureAutoVolumn { get; set; }

        private static VideoDataHandler _videoCapture;
        private static volatile bool _cameraOn;

        /// <summary>One default device of each type.</summary>
        public static NIMDeviceInfoList GetDeviceList(NIMDeviceType type) =>
            new NIMDeviceInfoList { DeviceList = new List<NIMDeviceInfo> { new NIMDeviceInfo { Name = "Default " + type.ToString().Substring(14), Path = "" } } };

        /// <summary>
        /// Only the video type starts anything in this stub. The path and fps arguments are
        /// ignored, so frames come ten times a second whatever fps asks for, and every type reports
        /// success.
        /// </summary>
        public static void StartDevice(NIMDeviceType type, string path, uint fps, string jsonExtension, StartDeviceResultHandler cb)
        {
            if (type == NIMDeviceType.kNIMDeviceTypeVideo && !_cameraOn)
            {
                _cameraOn = true;
                new Thread(Capture) { IsBackground = true }.Start();
            }
            ClientAPI.Later(() => cb?.Invoke(type, true));
        }

        public static void EndDevice(NIMDeviceType type)
        {
            if (type == NIMDeviceType.kNIMDeviceTypeVideo) _cameraOn = false;
        }

        /// <summary>The started camera: a blank 640x480 32-bit frame ten times a second, on its own thread.</summary>
        private static void Capture()
        {
            const int width = 640, height = 480;
            var frame = GCHandle.Alloc(new byte[width * height * 4], GCHandleType.Pinned);
            while (_cameraOn)
            {
                _videoCapture?.Invoke((ulong)Environment.TickCount, frame.AddrOfPinnedObject(), width * height * 4, width, height, "");
                Thread.Sleep(100);
            }
            frame.Free();
        }
        public static void StartExtendCamera(string id, string path, uint fps, string jsonExtension, StartDeviceResultHandler cb) => StartDevice(NIMDeviceType.kNIMDeviceTypeVideo, path, fps, jsonExtension, cb);
        /// <summary>
        /// This does nothing in this stub; a camera started through StartExtendCamera stops only
        /// when EndDevice is called for the video type.
        /// </summary>
        public static void StopExtendCamera(string id) { }
        public static void SetVideoCaptureDataCb(VideoDataHandler cb, NIMVChatCustomVideoJsonEx option) => _videoCapture = cb;
        /// <summary>
        /// The receive callbacks are ignored here and are never called.
        /// </summary>
        public static void SetVideoReceiveDataCb(VideoDataHandler cb, NIMVChatCustomVideoJsonEx option) { }
        public static void SetAudioCaptureDataCb(AudioDataHandler cb, NIMVChatCustomAudioJsonEx option) { }
        public static void SetAudioReceiveDataCb(AudioDataHandler cb, NIMVChatCustomAudioJsonEx option) { }
        public static void RemoveDeviceStatusCb(NIMDeviceType type) { }
        public static void SetAudioProcessInfo(bool aec, bool ns, bool vad) { }
        /// <summary>
        /// The frame is dropped, though true is returned.
        /// </summary>
        public static bool CustomVideoData(ulong time, IntPtr data, uint size, uint width, uint height, NIMCustomVideoDataInfo info) => true;
    }
}

namespace NIM.NIMRts
{
    public enum NIMRtsChannelType { kNIMRtsChannelTypeNone = 0, kNIMRtsChannelTypeTcp = 1, kNIMRtsChannelTypeVchat = 4 }

    public delegate void NimRtsCreateCbFunc(int code, string jsonExtension, IntPtr userData);
    public delegate void NimRtsJoinCbFunc(int code, string sessionId, string jsonExtension, IntPtr userData);
    public delegate void HangupResHandler(int code, string sessionId);
    public delegate void OnRecData(string sessionId, int channelType, string uid, IntPtr data, int size);
    public delegate void OnConnectNotify(string sessionId, int channelType, int code);

    public static class RtsAPI
    {
        private class Member
        {
            public string Conference;
            public string Account;
            public OnRecData Receiver;
            public Task Delivered = Task.CompletedTask;
        }

        private static readonly ConcurrentDictionary<string, Member> Members = new ConcurrentDictionary<string, Member>();
        private static string _sessionId;

        public static void CreateConference(string name, string customInfo, NimRtsCreateCbFunc cb) =>
            ClientAPI.Later(() => cb?.Invoke(200, "", IntPtr.Zero));

        public static void JoinConference(string name, string jsonExtension, NimRtsJoinCbFunc cb)
        {
            var sessionId = _sessionId = name + ":" + Guid.NewGuid().ToString("N");
            Members[sessionId] = new Member { Conference = name, Account = ClientAPI.Account };
            ClientAPI.Later(() => cb?.Invoke(200, sessionId, "", IntPtr.Zero));
        }

        public static void Hangup(string sessionId, HangupResHandler cb)
        {
            Member member;
            if (sessionId != null) Members.TryRemove(sessionId, out member);
            _sessionId = null;
            ClientAPI.Later(() => cb?.Invoke(200, sessionId));
        }

        /// <summary>Hands a copy of the data to the other sessions of the sender's conference, one delivery after another per session.</summary>
        public static void SendData(string sessionId, NIMRtsChannelType channelType, IntPtr data, int size)
        {
            Member from;
            if (sessionId == null || !Members.TryGetValue(sessionId, out from)) return;
            var bytes = new byte[size];
            Marshal.Copy(data, bytes, 0, size);
            foreach (var to in Members.Where(m => m.Key != sessionId && m.Value.Conference == from.Conference && m.Value.Receiver != null))
            {
                lock (to.Value)
                {
                    to.Value.Delivered = to.Value.Delivered.ContinueWith(t =>
                    {
                        var copy = Marshal.AllocHGlobal(size);
                        Marshal.Copy(bytes, 0, copy, size);
                        try { to.Value.Receiver(to.Key, (int)channelType, from.Account, copy, size); }
                        finally { Marshal.FreeHGlobal(copy); }
                    });
                }
            }
        }

        /// <summary>The handler of the session joined last.</summary>
        public static void SetReceiveDataCallback(OnRecData cb)
        {
            Member member;
            var sessionId = _sessionId;
            if (sessionId != null && Members.TryGetValue(sessionId, out member)) member.Receiver = cb;
        }

        /// <summary>Reports the joined session's data channel as connected.</summary>
        public static void SetConnectionNotifyCallback(OnConnectNotify cb)
        {
            var sessionId = _sessionId;
            if (sessionId != null) ClientAPI.Later(() => cb?.Invoke(sessionId, (int)NIMRtsChannelType.kNIMRtsChannelTypeTcp, 200));
        }
    }
}
