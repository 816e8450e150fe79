/*
 * Wraps the NIM SDK in one static class that covers client setup, login and automatic relogin,
 * video chat (network scoring, devices, rooms, capture callbacks), the chat room, the RTS
 * whiteboard, document transcoding uploads and shutdown. The class shares static state across
 * calls: the LiveContext stored by InitNim, flags for login, video chat and whiteboard state, and
 * the stored notify delegates. Call order matters. InitNim must run before LoginIm, because
 * LoginIm reads the AppKey from the saved context. InitVeidoChat does nothing until the SDK is
 * initialized. Release logs out and cleans up only if LoginIm has been called.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NIM;
using NIM.Nos;
using NIM.NIMRts;
using NIMChatRoom;
using NimUtility;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using MiroVan.CommonHelper;
using MiroVan.IServices;
using MiroVan.ViewModel.NimLiveRoom.Request;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.ViewModel.NimLiveRoom
{

    /// <summary>
    /// Every member is static, so all callers in the process share one SDK session, one set of
    /// stored callbacks and one set of state flags.
    /// </summary>
    public static class LivingCore
    {
        /// <summary>
        /// Set by InitNim and read by LoginIm for the AppKey; it stays null until InitNim runs, so
        /// calling LoginIm first would dereference null.
        /// </summary>
        private static LiveContext _liveContext = null;
        /// <summary>
        /// Holds the single handler from RegisterReloginCb; a later registration replaces it, and
        /// it is invoked only when an automatic relogin succeeds.
        /// </summary>
        private static Action _reloginSuccessNotifyAction = null;
        /// <summary>
        /// Overwritten on each NetDetect call, so only the most recent caller receives a detection
        /// result.
        /// </summary>
        private static Action<NetWorkStatus> _netDetectResultNotifyAction = null;

        /// <summary>
        /// Makes the SdkInitialized check and ClientAPI.Init one atomic step, so two threads cannot
        /// both see an uninitialized SDK and call Init twice.
        /// </summary>
        private static readonly object Lock = new object();

        /// <summary>
        /// Becomes true as soon as a login is requested, not when it succeeds; Release relies on it
        /// to decide whether logout and cleanup are needed.
        /// </summary>
        private static volatile bool _isLogin = false;

        /// <summary>
        /// Stores the result of VChatAPI.Init; while it stays false, each InitVeidoChat call tries
        /// the initialization again.
        /// </summary>
        private static volatile bool _isVedioChatInitialized = false;

        private static bool _isChatRoomInited = false;

        /// <summary>
        /// Blocks CreateWhiteboardRoom from requesting a second conference until HangupWhiteboard
        /// clears it.
        /// </summary>
        private static bool _isStartWhiteBord = false;

        #region init
        /// <summary>
        /// The context is replaced on every call, even when the SDK is already initialized, so a
        /// second call changes the AppKey LoginIm uses while the SDK keeps its first configuration.
        /// </summary>
        public static void InitNim(LiveContext context)
        {
            _liveContext = context;
            lock (Lock)
            {
                if (!ClientAPI.SdkInitialized)
                {
                    // The database encryption key comes from the context; logging runs at the Pro
                    // level, attachment thumbnails are predownloaded and no private server is
                    // used.
                    var nimConfig = new NimUtility.NimConfig
                    {
                        CommonSetting = new NimUtility.SdkCommonSetting()
                        {
                            DataBaseEncryptKey = _liveContext.DatabaseKey,
                            LogLevel = NimUtility.SdkLogLevel.kNIMSdkLogLevelPro,
                            PredownloadAttachmentThumbnail = true,
                            UsePriviteServer = false
                        }
                    };
                    ClientAPI.Init(_liveContext.AppKey, _liveContext.DataDirtoryPath, null, nimConfig);
                }
            }
        }

        #endregion

        #region login

        /// <summary>
        /// Returns without doing anything when no current user is set. Otherwise the login outcome
        /// arrives only through loginCallBack, asynchronously.
        /// </summary>
        public static void LoginIm(string userId, string token, ClientAPI.LoginResultDelegate loginCallBack)
        {
            if (UserInfoProviderBase.CurrentUser == null)
            {
                return;
            }

            ClientAPI.Login(_liveContext.AppKey, userId, token, loginCallBack);
            // Set right after the request and regardless of the callback result, so Release will
            // attempt a logout even after a failed login.
            _isLogin = true;
        }
        /// <summary>
        ///     注册被踢通知，所有SDK接口需要在登录成功后才能调用
        /// </summary>
        /// <param name="handler">被T通知代理</param>
        public static void RegKickoutCb(ClientAPI.KickoutResultHandler handler)
        {
            ClientAPI.RegKickoutCb(handler);
        }

        /// <summary>
        ///     重新登录通知可在C#层注册一个回调，以跟随重登时序，
        ///     而不是注册网络连接状态通知，因为这样会产生重入的问题（在重登通知参数中）。
        /// </summary>
        /// <param name="handler"></param>
        public static void RegisterDisconnectedCb(Action handler)
        {
            ClientAPI.RegDisconnectedCb(handler);
        }
        /// <summary>
        /// Only one relogin handler is kept, and the SDK callback is routed through
        /// AutoReLoginCallBack so the handler runs only on success.
        /// </summary>
        public static void RegisterReloginCb(Action handler)
        {
            _reloginSuccessNotifyAction = handler;
            ClientAPI.RegAutoReloginCb(AutoReLoginCallBack, null);
        }

        /// <summary>
        /// Success notifies the registered handler. Timeout and connection errors are left alone
        /// with no further action here. Any other failure code triggers an explicit
        /// ClientAPI.Relogin with no extension.
        /// </summary>
        private static void AutoReLoginCallBack(NIMLoginResult result)
        {
            if (result.Code == NIMResCode.kNIMResSuccess)
            {
                _reloginSuccessNotifyAction?.Invoke();
            }
            else if (result.Code == NIMResCode.kNIMResTimeoutError ||
                result.Code == NIMResCode.kNIMResConnectionError)
            {
                return;
            }
            else
            {
                ClientAPI.Relogin(null);
            }
        }
        #endregion

        #region  sendMessage

        public static void SendMessage()
        {
        }
        #endregion

        #region 视频
        /// <summary>
        /// Acts only after ClientAPI.Init has run. Once VChatAPI.Init reports success, later calls
        /// do nothing.
        /// </summary>
        public static void InitVeidoChat()
        {
            if (ClientAPI.SdkInitialized && !_isVedioChatInitialized)
            {
                _isVedioChatInitialized = NIM.VChatAPI.Init();
            }
        }



        #region 网络检测
        /// <summary>
        /// The return value only says whether the SDK accepted the detection request; the network
        /// quality arrives later through NetDetectCallBack.
        /// </summary>
        public static bool NetDetect(Action<NetWorkStatus> netDectResultNotifyAction)
        {
            _netDetectResultNotifyAction = netDectResultNotifyAction;
            var code = VChatAPI.DetectNetwork(null, NetDetectCallBack);
            if (code == (int)NIMResCode.kNIMResSuccess)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// When ret is false, nothing is invoked, so the NetDetect caller never hears about this
        /// run.
        /// </summary>
        private static void NetDetectCallBack(bool ret, int code, string jsonExtension, IntPtr userData)
        {
            if (ret)
            {
                var netDetectResult = NimJsonObject<NetDetectResult>.Deserialize(jsonExtension);

                // Computes a weighted score: loss is scaled by 20 with weight 0.5, average RTT by
                // 1200 with weight 0.25, and RTT deviation by 150 with weight 0.25. For example,
                // loss 2, RTT 300 and deviation 30 give 0.05 + 0.0625 + 0.05 = 0.1625, which is
                // Good.
                var netLoss = netDetectResult.Loss / 20.0 * 0.5;
                var netRtt = netDetectResult.RTTAvg / 1200.0 * 0.25;
                var netRttMdev = netDetectResult.RTTMdev / 150.0 * 0.25;
                var netLevel = netLoss + netRtt + netRttMdev;
                // Upper bounds are inclusive: up to 0.2625 is Good, up to 0.55 is Normal, up to
                // 1.0 is Bad, and any higher score stays VeryBad.
                var result = NetWorkStatus.VeryBad;
                if (netLevel <= 0.2625)
                {
                    result = NetWorkStatus.Good;
                }
                else if (netLevel <= 0.55)
                {
                    result = NetWorkStatus.Normal;
                }
                else if (netLevel <= 1.0)
                {
                    result = NetWorkStatus.Bad;
                }
                _netDetectResultNotifyAction?.Invoke(result);
            }
        }
        #endregion

        #region 设备接口
        /// <summary>
        /// Returns null rather than an empty list when the SDK returns nothing or no devices of
        /// that type, so callers must check for null.
        /// </summary>
        public static List<NIMDeviceInfo> GetDeviceInfo(NIMDeviceType deviceType)
        {
            var deviceInfos = DeviceAPI.GetDeviceList(deviceType);
            if (deviceInfos == null || deviceInfos.DeviceList.Count <= 0)
            {
                return null;
            }
            return deviceInfos.DeviceList;

        }
        /// <summary>
        /// 开启设备
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="devicePath"></param>
        /// <param name="startDeviceCallBack"></param>
        /// <param name="vedioFps">视频帧率 范围1~60</param>
        public static void EnableDevice(NIMDeviceType deviceType, string devicePath, DeviceAPI.StartDeviceResultHandler startDeviceCallBack, uint vedioFps = 50)
        {
            // No JSON extension is passed; the frame rate is used as given.
            DeviceAPI.StartDevice(deviceType, devicePath, vedioFps, null, startDeviceCallBack);
        }

        /// <summary>
        /// 关闭设备
        /// </summary>
        /// <param name="deviceType"></param>
        public static void DisableDevice(NIMDeviceType deviceType)
        {
            DeviceAPI.EndDevice(deviceType);
        }

        /// <summary>
        ///开启自定义视频渲染场景
        /// </summary>
        /// <param name="id"></param>
        /// <param name="devicePath"></param>
        /// <param name="fps"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="callBack"></param>
        public static void EnableExternCamera(string id, string devicePath, uint fps, int width, int height, DeviceAPI.StartDeviceResultHandler callBack)
        {
            // The capture size reaches the SDK only through this JSON extension, under the
            // kNIMDeviceWidth and kNIMDeviceHeight keys.
            var json = new JObject
            {
                ["kNIMDeviceWidth"] = width,
                ["kNIMDeviceHeight"] = height
            };
            DeviceAPI.StartExtendCamera(id, devicePath, fps, json.ToString(), callBack);
        }

        /// <summary>
        /// 关闭自定义视频渲染场景
        /// </summary>
        /// <param name="id"></param>
        public static void DisableExternCamera(string id)
        {
            DeviceAPI.StopExtendCamera(id);
        }

        /// <summary>
        ///设置录制音量
        /// </summary>
        /// <param name="volumn"></param>
        public static void SetAudioCaptureVolumn(byte volumn)
        {
            // The byte parameter limits the volume to 0–255 before it reaches the SDK property.
            DeviceAPI.AudioCaptureVolumn = volumn;
        }

        /// <summary>
        ///获取录制音量
        /// </summary>
        /// <returns></returns>
        public static byte GetAudioCaptureVolumn()
        {
            return DeviceAPI.AudioCaptureVolumn;
        }

        /// <summary>
        ///设置播放音量
        /// </summary>
        /// <param name="volumn"></param>
        public static void SetAudioPlayVolumn(byte volumn)
        {
            DeviceAPI.AudioPlayVolumn = volumn;
        }

        /// <summary>
        ///获取播放音量
        /// </summary>
        /// <returns></returns>
        public static byte GetAudioPlayVolumn()
        {
            return DeviceAPI.AudioPlayVolumn;
        }

        /// <summary>
        ///打开自动调节音量
        /// </summary>
        public static void SetAudioCaptureAutoVolumn()
        {
            // Only turns automatic capture volume on; no method in this class sets it back to
            // false.
            DeviceAPI.AudioCaptureAutoVolumn = true;
        }

        /// <summary>
        ///获取是否自动调节音量
        /// </summary>
        /// <returns></returns>
        public static bool IsAudioCaptureAutoVolumn()
        {
            return DeviceAPI.AudioCaptureAutoVolumn;
        }
        #endregion

        /// <summary>
        ///创建视频房间
        /// </summary>
        /// <param name="roomName"></param>
        /// <param name="customInfo"></param>
        /// <param name="createRoomCallBack"></param>
        public static void CreateRoom(string roomName, string customInfo, NIM.nim_vchat_opt2_cb_func createRoomCallBack)
        {
            // No JSON extension is sent; the room outcome is reported through createRoomCallBack.
            VChatAPI.CreateRoom(roomName, customInfo, null, createRoomCallBack);
        }
        /// <summary>
        /// Always joins in video mode. The default case keeps the RTMP URL with bypass on.
        /// CanCommunication clears the URL but keeps bypass on, Audience clears the URL and turns
        /// bypass off, and any other role pushes to the given URL.
        /// </summary>
        public static void JoinRoom(string sessionId, string roomName, string rtmp, LiveClientRole clientRole, NIMVChatVideoQuality quality, NIM.nim_vchat_opt2_cb_func createRoomCallBack)
        {
            var option = new NIMJoinRoomJsonEx()
            {
                BypassRtmp = 1,
                CustomAudio = 0,
                CustomVideo = 0,
                RtmpUrl = rtmp,
                SessionId = sessionId,
                VideoQuality = (int)quality,

            };
            switch (clientRole)
            {
                case LiveClientRole.CanCommunication:
                    option.RtmpUrl = "";
                    option.BypassRtmp = 1;
                    break;
                case LiveClientRole.Audience:
                    option.RtmpUrl = "";
                    option.BypassRtmp = 0;
                    break;
                default:
                    break;
            }

            // Frame rate is set to Normal before each join; a failure in this request is ignored
            // and the join continues.
            VChatAPI.SetFrameRate(NIMVChatVideoFrameRate.kNIMVChatVideoFrameRateNormal, "", (ret, code, extension, data) =>
            {
                if (!ret)
                {
                    return;
                }
            });

            VChatAPI.JoinRoom(NIMVideoChatMode.kNIMVideoChatModeVideo, roomName, option, createRoomCallBack);
        }

        public static void SetSessionStatusCb(NIM.NIMVChatSessionStatus liveCallBackWrapper)
        {
            VChatAPI.SetSessionStatusCb(liveCallBackWrapper);
        }
        /// <summary>
        /// Local capture frames are delivered to LocalVedioDataCaptrueCallBack with video subtype 0
        /// and then raised through LocalVedioDataRecivedEvent.
        /// </summary>
        public static void SetVedioCaptureDataCallBack()
        {
            var vedioOption = new NIMVChatCustomVideoJsonEx
            {
                VideoSubType = 0
            };
            DeviceAPI.SetVideoCaptureDataCb(LocalVedioDataCaptrueCallBack, vedioOption);
        }

        /// <summary>
        /// Raised on the WPF dispatcher thread with a null sender, once per captured frame.
        /// </summary>
        public static event EventHandler<BitmapImage> LocalVedioDataRecivedEvent;

        /// <summary>
        ///侦听本地视频采集回调
        /// </summary>
        /// <param name="time"></param>
        /// <param name="data"></param>
        /// <param name="size"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="jsonExtension"></param>
        private static void LocalVedioDataCaptrueCallBack(System.UInt64 time,
                                                     System.IntPtr data,
                                                     System.UInt32 size,
                                                    System.UInt32 width,
                                                     System.UInt32 height,
                                                     string jsonExtension)
        {
            // The raw buffer is turned into a GDI Bitmap and then a BitmapImage. Freeze lets the
            // image cross threads, and the intermediate Bitmap is disposed once the BitmapImage
            // exists.
            var image = Compatibility.CreateBitmapFromIntPtr(data, (int)size, (int)width, (int)height);
            var bitMap = Compatibility.BitmapToBitmapImage(image);
            bitMap.Freeze();//为了可以跨线程访问
            image.Dispose();
            // Dispatcher.Invoke is synchronous, so the SDK capture thread waits until every event
            // handler on the UI thread has returned. Application.Current must exist for this to
            // work.
            Application.Current.Dispatcher.Invoke(() =>
            {
                LocalVedioDataRecivedEvent?.Invoke(null, bitMap);
            });
        }

        /// <summary>
        /// 监听推流音频采集
        /// </summary>
        /// <param name="audioCaptureCallBack"></param>
        public static void SetAudioCaptureDataCallBack(NIM.DeviceAPI.AudioDataHandler audioCaptureCallBack)
        {
            // Captured audio is requested as 16-bit samples at 16000 Hz.
            var audioOption = new NIMVChatCustomAudioJsonEx
            {
                SampleBit = 16,
                SampleRate = 16000
            };
            DeviceAPI.SetAudioCaptureDataCb(audioCaptureCallBack, audioOption);
        }
        /// <summary>
        /// Remote video frames go straight to the caller's handler with no extra options.
        /// </summary>
        public static void SetRemoteVideoCaptureDataCallBack(NIM.DeviceAPI.VideoDataHandler videoDataHandler)
        {
            DeviceAPI.SetVideoReceiveDataCb(videoDataHandler, null);
        }

        public static void RemoveDeviceStaus(NIMDeviceType deviceType)
        {
            DeviceAPI.RemoveDeviceStatusCb(deviceType);
        }
        public static void SetRemoteAudioCaptureDataCallBack(DeviceAPI.AudioDataHandler audioDataHandler)
        {
            DeviceAPI.SetAudioReceiveDataCb(audioDataHandler, null);
        }

        /// <summary>
        /// Audio processing is switched on with all three flags true. Microphone and camera open
        /// unless this is a WatchVedioLive for a non-teacher; for example, a student watching opens
        /// only chat audio output, while a teacher opens all three devices.
        /// </summary>
        public static void StartLive(NimLiveType liveType, UserAccountType userType)
        {
            DeviceAPI.SetAudioProcessInfo(true, true, true);
            if (liveType != NimLiveType.WatchVedioLive || userType == UserAccountType.Teacher)
            {
                // StartDeviceCallBack ignores the result, so a device that fails to start goes
                // unreported here.
                EnableDevice(NIMDeviceType.kNIMDeviceTypeAudioIn, "", new DeviceAPI.StartDeviceResultHandler(StartDeviceCallBack), 50);
                EnableDevice(NIMDeviceType.kNIMDeviceTypeVideo, "", new DeviceAPI.StartDeviceResultHandler(StartDeviceCallBack), 50);
            }
            EnableDevice(NIMDeviceType.kNIMDeviceTypeAudioOutChat, "", new DeviceAPI.StartDeviceResultHandler(StartDeviceCallBack), 50);
        }

        /// <summary>
        /// Status callbacks are removed before the devices stop, so stopping them raises no status
        /// notifications.
        /// </summary>
        public static void EndLive()
        {
            RemoveDeviceStaus(NIMDeviceType.kNIMDeviceTypeAudioIn);
            RemoveDeviceStaus(NIMDeviceType.kNIMDeviceTypeAudioOutChat);
            RemoveDeviceStaus(NIMDeviceType.kNIMDeviceTypeVideo);

            DisableDevice(NIMDeviceType.kNIMDeviceTypeAudioIn);

            DisableDevice(NIMDeviceType.kNIMDeviceTypeAudioOutChat);
            DisableDevice(NIMDeviceType.kNIMDeviceTypeVideo);

            // Blocks the calling thread for half a second after stopping devices and before ending
            // the session; on the UI thread this freezes the window briefly.
            Thread.Sleep(500);
            //挂断会话
            VChatAPI.End("");
        }


        public static bool SetCustomVedioData(IntPtr data, uint size, uint width, uint height)
        {
            // Milliseconds since the Unix epoch in UTC, used as the frame timestamp.
            var dateNow = System.Convert.ToUInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds);
            var vedioInfo = new NIMCustomVideoDataInfo()
            {
                VideoSubType = 0
            };
            // The result reports only whether the SDK accepted this frame.
            if (DeviceAPI.CustomVideoData(dateNow,
                                data,
                                size,
                                width,
                                height,
                                 vedioInfo))
            {
                return true;
            }
            return false;
        }
        private static void StartDeviceCallBack(NIMDeviceType type, bool ret)
        {
        }

        public static void SetVedioQuality(NIMVChatVideoQuality quality, nim_vchat_opt_cb_func cb)
        {
            VChatAPI.SetVideoQuality(quality, null, cb);
        }
        /// <summary>
        /// Calls VChatAPI.SetFrameRate, so despite its name it changes the frame rate and passes no
        /// bitrate value.
        /// </summary>
        public static void SetVedioBitrate(NIMVChatVideoFrameRate rate, nim_vchat_opt_cb_func cb)
        {
            VChatAPI.SetFrameRate(rate, null, cb);
        }

        public static bool IsMuted()
        {
            return VChatAPI.GetAudioMuteEnabled();
        }

        public static void MuteAudio(bool muted)
        {
            VChatAPI.SetAudioMute(muted);
        }
        /// <summary>
        ///设置会议模式
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static bool SetTakingModel(NIMVideoChatMode model)
        {
            return VChatAPI.SetMode(model);
        }

        /// <summary>
        ///呼叫控制
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool ChatControl(long channelId, NIMVChatControlType type)
        {
            return VChatAPI.ChatControl(channelId, type);
        }

        /// <summary>
        /// The audio flag selects which blacklist is changed, and add chooses between adding and
        /// removing the uid.
        /// </summary>
        public static void SetMemberInBlackList(string uid, bool add, bool audio, nim_vchat_opt_cb_func cb = null)
        {
            VChatAPI.SetMemberInBlackList(uid, add, audio, null, cb);
        }
        #endregion

        #region 聊天室


        /// <summary>
        /// Must run before the chat room handlers and calls below.
        /// </summary>
        public static void InitChatRoom()
        {
            ChatRoomApi.Init();
            _isChatRoomInited = true;
        }

        /// <summary>
        /// Uses event +=, so registering the same delegate twice makes it fire twice; pair each Set
        /// with its matching Release.
        /// </summary>
        public static void SetLoginCallBack(ChatRoomLoginDelegate loginCallBack)
        {
            ChatRoomApi.LoginHandler += loginCallBack;
        }

        public static void ReleaseLoginCallBack(ChatRoomLoginDelegate loginCallBack)
        {
            ChatRoomApi.LoginHandler -= loginCallBack;
        }

        public static void SetChatExitCallBack(ExitChatRoomDelegate exitChatRoomCallBack)
        {
            ChatRoomApi.ExitHandler += exitChatRoomCallBack;
        }

        public static void ReleaseChatExitCallBack(ExitChatRoomDelegate exitChatRoomCallBack)
        {
            ChatRoomApi.ExitHandler -= exitChatRoomCallBack;
        }
        public static void SetChatRoomNotifyCallBack(ChatRoomApi.ReceiveNotificationDelegate cb)
        {
            ChatRoomApi.ReceiveNotificationHandler += cb;
        }

        /// <summary>
        /// Fetches up to count messages from the server, starting at the given timestamp.
        /// </summary>
        public static void QueryHistoryMessageOnLine(long roomId, long startTimeStamp, int count, QueryMessageHistoryResultDelegate cb)
        {
            ChatRoomApi.QueryMessageHistoryOnline(roomId, startTimeStamp, count, cb);
        }
        public static void SetSendMessageCallBack(ChatRoomApi.SendMessageDelegate cb)
        {
            ChatRoomApi.SendMessageHandler += cb;
        }
        public static void SetRecivedMessagedCallBack(ChatRoomApi.ReceiveMessageDelegate cb)
        {
            ChatRoomApi.ReceiveMessageHandler += cb;
        }
        public static void ReleaseRecivedMessagedCallBack(ChatRoomApi.ReceiveMessageDelegate cb)
        {
            ChatRoomApi.ReceiveMessageHandler -= cb;
        }

        public static void ReleaseSendMessageCallBack(ChatRoomApi.SendMessageDelegate cb)
        {
            ChatRoomApi.SendMessageHandler -= cb;
        }

        /// <summary>
        ///  请求用户权限
        /// </summary>
        /// <param name="roomId"></param>
        /// <param name="cb"></param>
        public static void GetChatRoomAuth(long roomId, NIM.Plugin.RequestChatRoomLoginInfoDelegate cb)
        {
            // Asks for chat room login info with an empty extension; the result serves as
            // authResult for ChatRoomLogin.
            NIM.Plugin.ChatRoom.RequestLoginInfo(roomId, cb, "");
        }

        /// <summary>
        ///加入聊天室
        /// </summary>
        /// <param name="roomId"></param>
        /// <param name="authResult"></param>
        /// <param name="userAvater"></param>
        /// <param name="userName"></param>
        public static void ChatRoomLogin(long roomId, string authResult, string userAvater, string userName)
        {
            // The nickname and avatar are sent twice: as the LoginData Nick and Icon fields, and
            // in the extension JSON under the UserName and Avater keys.
            var json = new JObject
            {
                ["UserName"] = userName,
                ["Avater"] = userAvater
            };

            var login = new LoginData()
            {
                Icon = userAvater,
                Nick = userName,
                Extension = json.ToString()
            };
            ChatRoomApi.Login(roomId, authResult, login);
        }

        /// <summary>
        ///获取聊天室信息
        /// </summary>
        /// <param name="roomId"></param>
        /// <param name="cb"></param>
        public static void GetRoomInfo(long roomId, GetRoomInfoDelegate cb)
        {
            ChatRoomApi.GetRoomInfo(roomId, cb);
        }

        /// <summary>
        ///更新聊天室信息
        /// </summary>
        /// <param name="roomId"></param>
        /// <param name="info"></param>
        /// <param name="cb"></param>
        /// <param name="notify"></param>
        /// <param name="notify_ext"></param>
        public static void UpdateRoomInfo(long roomId, ChatRoomInfo info, UpdateRoomInfoDelegate cb, bool notify, string notify_ext)
        {
            ChatRoomApi.UpdateRoomInfo(roomId, info, cb, notify, notify_ext);
        }

        /// <summary>
        ///更新用户信息
        /// </summary>
        /// <param name="roomId"></param>
        /// <param name="info"></param>
        /// <param name="cb"></param>
        /// <param name="notify"></param>
        /// <param name="notify_ext"></param>
        /// <param name="json_extension"></param>
        public static void UpdateUserSelfInfo(long roomId, MemberInfo info, UpdateMyRoleDelegate cb, bool notify, string notify_ext, string json_extension)
        {
            ChatRoomApi.UpdateMyRoleInfo(roomId, info, cb, notify, notify_ext, json_extension);
        }

        /// <summary>
        /// Text goes out as a plain text message with anti-spam on, using
        /// MessageContent.ToString(). Every other type becomes a custom message with anti-spam off,
        /// holding a JSON-serialized CustomeMessageWrappClass in the attachment.
        /// </summary>
        public static void SendCustomMessage<T>(long roomId, CustomMessageModel<T> messageModel)
        {
            Message message = new Message()
            {
                ClientMsgId = messageModel.MessageId,
                SenderNickName = messageModel.UserName,
                SenderAvator = messageModel.UserAvater
            };
            if (messageModel.MessageType == MessageType.Text)
            {
                message.MessageType = NIMChatRoomMsgType.kNIMChatRoomMsgTypeText;
                message.MessageAttachment = messageModel.MessageContent.ToString();
                message.AntiSpamEnabled = true;
            }
            else
            {
                var wrapperType = WrapperMessageType.ChatRoomMessage;
                string data;
                // A gift wraps only its content string. Any other non-text type wraps the whole
                // model serialized as JSON under the ChatRoomMessage type, so receivers must parse
                // Data according to Type.
                if (messageModel.MessageType == MessageType.Gift)
                {
                    wrapperType = WrapperMessageType.Gift;
                    data = messageModel.MessageContent.ToString();
                }
                else
                {
                    data = JsonConvert.SerializeObject(messageModel);
                }
                var wrapperClass = new CustomeMessageWrappClass
                {
                    Type = wrapperType,
                    Data = data
                };
                message.MessageType = NIMChatRoomMsgType.kNIMChatRoomMsgTypeCustom;
                message.MessageAttachment = JsonConvert.SerializeObject(wrapperClass);
                message.AntiSpamEnabled = false;
            }

            ChatRoomApi.SendMessage(roomId, message);
        }

        public static void LeaveChatRoom(long roomId)
        {
            ChatRoomApi.Exit(roomId);
        }

        public static void ChatRoomCleanUp()
        {
            ChatRoomApi.Cleanup();
        }
        #endregion

        #region 白板


        /// <summary>
        /// 创建白板房间
        /// </summary>
        /// <param name="room">房间名</param>
        public static void CreateWhiteboardRoom(string room, NimRtsCreateCbFunc cb)
        {
            // The flag is set as soon as the request goes out, not on success, so after a failed
            // creation later calls are ignored until HangupWhiteboard runs.
            if (!_isStartWhiteBord)
            {
                RtsAPI.CreateConference(room, null, cb);
                _isStartWhiteBord = true;
            }
        }

        /// <summary>
        /// 加入白板房间
        /// </summary>
        /// <param name="room">房间名</param>
        public static void JoinWhiteboardRoom(string room, NimRtsJoinCbFunc cb)
        {
            // Not guarded by the whiteboard flag; each call sends a join request.
            RtsAPI.JoinConference(room, null, cb);
        }

        /// <summary>
        /// 挂断白板房间
        /// </summary>
        /// <param name="sessionId">会话id</param>
        public static void HangupWhiteboard(string sessionId, HangupResHandler cb)
        {
            RtsAPI.Hangup(sessionId, cb);
            // Cleared right after the hangup request, whatever its result, so a new conference can
            // be created.
            _isStartWhiteBord = false;
        }

        /// <summary>
        /// 白板发送数据
        /// </summary>
        /// <param name="sessionId">会话id</param>
        /// <param name="data">发送的数据</param>
        /// <param name="size">数据长度</param>
        public static void WhiteboardSendData(string sessionId, IntPtr data, int size)
        {
            // Sends size bytes from data over the TCP channel of the session.
            RtsAPI.SendData(sessionId, NIMRtsChannelType.kNIMRtsChannelTypeTcp, data, size);
        }

        /// <summary>
        /// 白板设置接收白板数据func
        /// </summary>
        public static void WhiteboardSetReciveDataCallBack(OnRecData callBack)
        {
            RtsAPI.SetReceiveDataCallback(callBack);
        }
        /// <summary>
        /// 白板设置连接回调函数
        /// </summary>
        /// <param name="cb"></param>
        public static void SetWhitboardConnectionCallBack(OnConnectNotify cb)
        {
            RtsAPI.SetConnectionNotifyCallback(cb);
        }
        #endregion

        #region 文件转码
        /// <summary>
        ///上传转码文件
        /// </summary>
        /// <param name="localFile"></param>
        /// <param name="fileType"></param>
        /// <param name="taskId"></param>
        /// <param name="resHandler"></param>
        /// <param name="prgHandler"></param>
        /// <param name="ext"></param>
        public static void UploadFile(string localFile, NIM.DocTransition.NIMDocTranscodingFileType fileType, string taskId, NIM.Nos.UploadCb resHandler, NIM.Nos.UploadPrgCb prgHandler, string ext)
        {
            // Marks the upload as a document transition that produces JPG images, using the local
            // file's name without its directory as the transition file name.
            var extended = new NIM.Nos.DocTransitionParams
            {
                UploadType = NIMNosUploadType.kNIMNosUploadTypeDocTransition,
                SourceType = fileType,
                TaskID = taskId,
                PictureType = NIM.DocTransition.NIMDocTranscodingImageType.kNIMDocTranscodingImageTypeJpg,
                TransitionFileName = Path.GetFileName(localFile),
                DocTransitionExt = ext

            };
            // Only the result and progress handlers are supplied; the other callbacks and their
            // user-data pointers are null or zero.
            NosAPI.UploadEx(localFile, extended, resHandler, System.IntPtr.Zero, prgHandler, System.IntPtr.Zero, null, System.IntPtr.Zero, null, System.IntPtr.Zero);
        }

        /// <summary>
        ///停止上传转码文件
        /// </summary>
        /// <param name="taskId"></param>
        public static void StopUploadFile(string taskId)
        {
            NosAPI.StopUploadEx(taskId, null);
        }

        /// <summary>
        ///删除转码文件
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="callback"></param>
        public static void DeleteFile(string fileId, NIM.DocTransition.DocTransDelegate callback)
        {
            NIM.DocTransition.DocTransApi.DeleteTransition(fileId, callback);
        }

        /// <summary>
        /// Multicast delegate that combines every registered transcoding handler into the one the
        /// SDK is given.
        /// </summary>
        private static NIM.DocTransition.DocTransDelegate _transCodingCallBack;

        /// <summary>
        ///注册全局文档转码通知回调（通知是全局的：每个上传中的文件都留在通知列表里）
        /// </summary>
        /// <param name="cb"></param>
        public static void RegiterTransCodingCallBack(NIM.DocTransition.DocTransDelegate cb)
        {
            // Removing before adding keeps a handler from being registered twice. For example,
            // registering A, then B, then A again leaves B and A, each called once. The combined
            // delegate is registered again after every change.
            _transCodingCallBack -= cb;
            _transCodingCallBack += cb;
            NIM.DocTransition.DocTransApi.RegisterNotifyCallback(_transCodingCallBack);
        }


        /// <summary>
        ///获取转码文件地址
        /// </summary>
        /// <param name="urlPrefix"></param>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public static string GetSourceUrl(string urlPrefix, NIM.DocTransition.NIMDocTranscodingFileType fileType)
        {
            // Builds the URL from the prefix and file type without contacting the server.
            return NIM.DocTransition.DocTransApi.GetSourceFileUrl(urlPrefix, fileType);
        }
        #endregion
        #region Core
        /// <summary>
        /// Does nothing if LoginIm was never called, so ClientAPI.Cleanup is skipped as well in
        /// that case.
        /// </summary>
        public static void Release()
        {
            if (_isLogin)
            {
                // Starts with no count and a maximum of one, so WaitOne blocks until the logout
                // callback releases it.
                var sema = new Semaphore(0, 1);
                ClientAPI.Logout(NIMLogoutType.kNIMLogoutAppExit, (NIMLogoutResult r) =>
                {
                    sema.Release();
                });
                // Waits at most 10 seconds and ignores whether the wait timed out; Cleanup runs in
                // either case.
                sema.WaitOne(TimeSpan.FromSeconds(10));
                ClientAPI.Cleanup();
            }
        }

        #endregion
    }
}
