/*
 * Runs one live class session for either a teacher or a student. The constructor picks a camera
 * layout from the allowed student count, builds the chat and camera view models, and initializes
 * the video SDK synchronously on the UI dispatcher. A teacher creates the video and whiteboard
 * rooms and joins them from their create callbacks, while a student joins both directly. A
 * successful video join starts the stream and a role-specific chain of countdowns, which ends by
 * broadcasting a close-room message. SDK callbacks for frames and for people joining or leaving
 * are routed to camera slots by user id, with LiveGlobalInfoProvider.UserBriefRecord as the shared
 * id-to-user cache. Release stops the countdowns and leaves the live, whiteboard and chat
 * sessions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using NIM;
using NIM.NIMRts;
using NIMChatRoom;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Infrastructure.DI;
using MiroVan.IServices;
using MiroVan.IServices.Live;
using MiroVan.Model;
using MiroVan.Model.Live;
using MiroVan.Model.User;
using MiroVan.Services;
using MiroVan.ViewModel.ViewModelHelper;
using MiroVan.ViewModel.UserControl;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;
using MiroVan.ViewModel.NimLiveRoom.Request;

namespace MiroVan.ViewModel.NimLiveRoom
{
    /// <summary>
    /// The Image passed to the constructor is the enlarged camera element. This class rewrites its
    /// Source whenever the selected user's frame changes.
    /// </summary>
    public class NimTestViewModel : ViewModelBase
    {
        #region Properties
        #region 文本
        
        /// <summary>
        /// Receives the join announcement text built in OnSessionPeopleStatus. Each join replaces
        /// the previous text rather than appending to it.
        /// </summary>
        private string _dataInfo;
        /// <summary>
        /// 聊天记录
        /// </summary>
        public string DataInfo
        {
            get { return _dataInfo; }
            set
            {
                _dataInfo = value;
                RaisePropertyChanged(() => DataInfo);
            }
        }

        /// <summary>
        /// Always set together with ExpandAvaterVisibility, in opposite states, by ShowWhiteboard
        /// and HideWhiteboard, so exactly one of the whiteboard and the enlarged camera view is
        /// visible.
        /// </summary>
        private Visibility _whiteboardVisibility;
        /// <summary>
        /// 白板可见
        /// </summary>
        public Visibility WhiteboardVisibility
        {
            get { return _whiteboardVisibility; }
            set
            {
                _whiteboardVisibility = value;
                RaisePropertyChanged(() => WhiteboardVisibility);
            }
        }

        private Visibility _expandAvaterVisibility;
        /// <summary>
        /// 单人观看
        /// </summary>
        public Visibility ExpandAvaterVisibility
        {
            get { return _expandAvaterVisibility; }
            set
            {
                _expandAvaterVisibility = value;
                RaisePropertyChanged(() => ExpandAvaterVisibility);
            }
        }

        /// <summary>
        /// Two-digit minute text written by CourseToEndCountDown: 5 minutes becomes "05", while 12
        /// stays "12".
        /// </summary>
        private string _countDownMinute;
        /// <summary>
        /// 倒计时分钟
        /// </summary>
        public string CountDownMinute
        {
            get { return _countDownMinute; }
            set
            {
                _countDownMinute = value;
                RaisePropertyChanged(() => CountDownMinute);
            }
        }

        /// <summary>
        /// Two-digit seconds text for the same panel. CourseToEndCountDown rewrites it on every
        /// tick.
        /// </summary>
        private string _countDownSeconds;
        /// <summary>
        /// 倒计时秒
        /// </summary>
        public string CountDownSeconds
        {
            get { return _countDownSeconds; }
            set
            {
                _countDownSeconds = value;
                RaisePropertyChanged(() => CountDownSeconds);
            }
        }

        /// <summary>
        /// Recomputed from UserBriefRecord on every join or leave by counting student entries
        /// marked online, not incremented, so repeated join events for one user don't inflate it.
        /// </summary>
        private int _currentStudentNumber;
        /// <summary>
        /// 当前学生数
        /// </summary>
        public int CurrrentStudentNumber
        {
            get { return _currentStudentNumber; }
            set
            {
                _currentStudentNumber = value;
                RaisePropertyChanged(() => CurrrentStudentNumber);
            }
        }

        /// <summary>
        /// Set once in the constructor to the course name followed by its scheduled time range.
        /// </summary>
        private string _courseDecription;
        /// <summary>
        /// 课程描述
        /// </summary>
        public string CourseDecription
        {
            get { return _courseDecription; }
            set
            {
                _courseDecription = value;
                RaisePropertyChanged(() => CourseDecription);
            }
        }
        #endregion

        #region VM

        /// <summary>
        /// 直播画面ViewModel
        /// </summary>
        public LiveCameraViewModel LiveCameraViewModel { get; set; }

        /// <summary>
        /// 聊天室ViewModel
        /// </summary>
        public ChatRoomViewModel ChatRoomViewModel { get; set; }

        #endregion

        #region Comamnd

        /// <summary>
        /// 放大
        /// </summary>
        public ICommand NarrowUserAvaterCommand { get; set; }

        /// <summary>
        /// 退出虚拟教室
        /// </summary>
        public ICommand CloseCommand { get; set; }

        #endregion
        #endregion

        #region Fields

        /// <summary>
        /// SessionId
        /// </summary>
        private readonly string _sessionId = Guid.NewGuid().ToString("N");
        
        /// <summary>
        /// 房间名称
        /// </summary>
        private readonly string _roomName = LiveGlobalInfoProvider.ReadyForClassModel.RoomId;

        /// <summary>
        /// 允许加入的总人数
        /// </summary>
        private readonly int _studentNum = LiveGlobalInfoProvider.ReadyForClassModel.AllowJoinCount;

        /// <summary>
        /// 房间Id
        /// </summary>
        private readonly long _roomId = Convert.ToInt64(LiveGlobalInfoProvider.ReadyForClassModel.RoomId);

        /// <summary>
        /// 启动直播类型
        /// </summary>
        private readonly NimLiveType _liveType;

        /// <summary>
        /// 课程信息
        /// </summary>
        private readonly ReadyForClassModel _readyForClassModel = LiveGlobalInfoProvider.ReadyForClassModel;

        /// <summary>
        /// 是否开始直播
        /// </summary>
        private bool _isStartLive = false;

        /// <summary>
        /// 直播service
        /// </summary>
        private readonly ILiveService _liveService = IocManager.Current.ResolveOptional<ILiveService>();

        /// <summary>
        /// 当前放大的头像用户的Id
        /// </summary>
        private string _currentExpandAvaterUserId;

        /// <summary>
        /// 放大的头像(供切换的时候更新)
        /// </summary>
        private readonly Image _expandImage;

        /// <summary>
        /// 白板sessionId
        /// </summary>
        private string _whiteboardSessionId;

        /// <summary>
        /// 上课记录Id
        /// </summary>
        private readonly string _takeClassLogId = ParameterTransmissionHelper.GetParameter<string>("takeClassLogId");

        /// <summary>
        /// 是否已经发送过同步消息
        /// </summary>
        private bool _isSendSyncMessage;

        /// <summary>
        /// 开始课程倒计时
        /// </summary>
        private CountDown _startClassCountDown;

        /// <summary>
        /// 显示倒计时UI
        /// </summary>
        private CountDown _showCountDown;
        #endregion
        #region Ctor
        public NimTestViewModel(Image image)
        {
            // Example: course "Math", StartTime 14:00 and ClassTotalTime 90 give "Math(14:00 -
            // 15:30)"; the end time is StartTime plus ClassTotalTime minutes.
            CourseDecription = string.Format("{0}({1:HH:mm} - {2:HH:mm})", LiveGlobalInfoProvider.CourseName, LiveGlobalInfoProvider.ReadyForClassModel.StartTime, LiveGlobalInfoProvider.ReadyForClassModel.StartTime.AddMinutes(LiveGlobalInfoProvider.ReadyForClassModel.ClassTotalTime));
            // Layout from the allowed count: 3 or fewer (including 0) gives
            // SpecificationLessThenThree and 4 or more gives SpecificationGreaterThanThree.
            // Exactly 1 is then overridden to OneByOne.
            _liveType = _studentNum <= 3 ? NimLiveType.SpecificationLessThenThree : NimLiveType.SpecificationGreaterThanThree;
            if (_studentNum == 1)
            {
                _liveType = NimLiveType.OneByOne;
            }
            // The chat view model is created first because the camera view model takes it as a
            // constructor argument.
            ChatRoomViewModel = new ChatRoomViewModel(_roomId);
            LiveCameraViewModel = new LiveCameraViewModel(_liveType, ChatRoomViewModel);
            CurrrentStudentNumber = 0;
            // StartLive runs InitComponent through Dispatcher.Invoke. By the time it returns, the
            // SDK is initialized, the room create or join request is issued and the chat room is
            // set up.
            StartLive();
            // Subscribes to enlarge requests with this instance as the messenger recipient.
            MessengerRegister();
            NarrowUserAvaterCommand = new RelayCommand(NarrowUserAvaterAction);
            CloseCommand = new RelayCommand(CloseAction);
            _expandImage = image;
            // The view starts with the whiteboard shown and the enlarged camera view hidden.
            ShowWhiteboard();
        }

        /// <summary>
        /// 关闭整个页面
        /// </summary>
        private async void CloseAction()
        {
            // 判断余留时间
            if (UserInfoProviderBase.CurrentUser.UserBaseInfo.type == UserAccountType.Teacher)
            {
                // Only teachers compare the current time against the scheduled end before leaving;
                // students skip the check and close at once.
                var currentTime = await TimeProvider.GetCurrentTimeAsync(false);
                // Up to and including the scheduled end, the teacher only gets a confirmation
                // popup on TokenLiveQuitPopup and nothing closes here. For example, StartTime
                // 14:00 plus 90 minutes means any time up to 15:30.
                if (currentTime <= _readyForClassModel.StartTime.AddMinutes(_readyForClassModel.ClassTotalTime))
                {
                    Messenger.Default.Send(new MessengerTransmissionModel
                    {
                        ShowMessage = 
"请确保在课程结束时停留在教室内,系统\r\n      才会算本节课课时费,确认退出?"
                    }, ConfigurationHelper.TokenLiveQuitPopup);
                }
                else
                {
                    // After the scheduled end the teacher leaves without confirmation.
                    CloseLiveRoom();
                }
            }
            else
            {
                CloseLiveRoom();
            }
        }

        /// <summary>
        /// 关闭房间
        /// </summary>
        public void CloseLiveRoom()
        {
            // Only broadcasts TokenCloseLiveRoom. The SDK, whiteboard and chat teardown happen in
            // Release, not here.
            CallEndLive();
        }

        /// <summary>
        /// 收起
        /// </summary>
        private void NarrowUserAvaterAction()
        {
            // Returns the view to the whiteboard.
            ShowWhiteboard();
            // Clearing the id stops both frame callbacks from writing into _expandImage until
            // another user is enlarged.
            _currentExpandAvaterUserId = string.Empty;
        }

        /// <summary>
        /// 显示白板
        /// </summary>
        private void ShowWhiteboard()
        {
            WhiteboardVisibility = Visibility.Visible;
            ExpandAvaterVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 隐藏白板
        /// </summary>
        private void HideWhiteboard()
        {
            WhiteboardVisibility = Visibility.Collapsed;
            ExpandAvaterVisibility = Visibility.Visible;
        }

        /// <summary>
        /// 锁屏
        /// </summary>
        public void LockScreen()
        {
            // Locking and releasing are chat-room authority messages with empty content; the
            // message type alone carries the instruction.
            ChatRoomViewModel.SendAuthorityMessage(MessageType.PcLockScreen, string.Empty);
        }

        /// <summary>
        /// 释放锁屏
        /// </summary>
        public void ReleaseScreen()
        {
            ChatRoomViewModel.SendAuthorityMessage(MessageType.PcReleaseScreen, string.Empty);
        }

        /// <summary>
        /// 获取签到界面ViewModel
        /// </summary>
        /// <returns></returns>
        public TeacherSignViewModel GetSignViewModel()
        {
            // Each call builds a fresh sign-in view model over the shared user record and chat
            // room; no instance is cached.
            return new TeacherSignViewModel(LiveGlobalInfoProvider.UserBriefRecord, ChatRoomViewModel, LiveGlobalInfoProvider.TakeClassLogId);
        }
        public void StartLive()
        {
            // The disconnect and relogin callbacks are registered before InitComponent issues the
            // room requests, so a connection loss during setup is still relayed.
            LivingCore.RegisterDisconnectedCb(OnClientConnectLost);
            LivingCore.RegisterReloginCb(OnClientReConnection);
            InitComponent();
        }
        /// <summary>
        /// 初始化聊天室
        /// </summary>
        public void InitChatRoom()
        {
            // The SDK is initialized before the sign event is subscribed. Each call adds another
            // handler, and InitComponent is the only caller.
            ChatRoomViewModel.InitChatRoomSdk();
            ChatRoomViewModel.RecivedSignEvent += ChatRoomViewModelOnRecivedSignEvent;
        }
        /// <summary>
        /// 接收到签到申请
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="message"></param>
        private void ChatRoomViewModelOnRecivedSignEvent(object sender, NIMChatRoom.Message message)
        {
            // Only students act on sign-in requests; teachers and other account types return here.
            if (UserInfoProviderBase.CurrentUser.UserBaseInfo.type != UserAccountType.Student)
            {
                return;
            }
            // The attachment is JSON twice over: the wrapper's Data field is itself a JSON string
            // that holds a CustomMessageModel<string>.
            var studentSignModel = JsonConvert.DeserializeObject<CustomeMessageWrappClass>(message.MessageAttachment);
            var studentSignRequestModel =
                JsonConvert.DeserializeObject<CustomMessageModel<string>>(studentSignModel.Data);
            // MessageContent must be a numeric string, because Convert.ToInt32 throws on anything
            // else and returns 0 for null. The resulting number is handed to the student sign
            // popup.
            var popupViewModel = new StudentSignViewModel(ChatRoomViewModel, Convert.ToInt32(studentSignRequestModel.MessageContent));
            // The popup is not shown here. Its view model is published on
            // NotifyStudentNeedToSignChanged for the view to display.
            Messenger.Default.Send(new MessengerTransmissionModel
            {
                TransmissionData = popupViewModel
            }, ConfigurationHelper.NotifyStudentNeedToSignChanged);
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitComponent()
        {
            // 依赖dispatcher
            Action action = () =>
            {
                //初始化全局模块
                LivingCore.InitVeidoChat();
                //Sdk设置回调
                RegisterCallBackAfterLogin();
                // Teachers create the video room first and join it from CreateRoomCallBack. They
                // also create the whiteboard room, which is joined from its own callback.
                if (UserInfoProviderBase.CurrentUser.UserType == UserAccountType.Teacher)
                {
                    LivingCore.CreateRoom(_roomName, "",CreateRoomCallBack);
                    CreateWhitebordHome();
                }
                else
                {
                    // Students join without creating a room. They join as Player with
                    // SpecificationLessThenThree, and as HostByOne with OneByOne or
                    // SpecificationGreaterThanThree. No push URL is passed for students.
                    var cameraType = _liveType == NimLiveType.SpecificationLessThenThree
                        ? LiveClientRole.Player
                        : LiveClientRole.HostByOne;
                    LivingCore.JoinRoom(_sessionId, _roomName, "", cameraType, NIMVChatVideoQuality.kNIMVChatVideoQualityNormal,JoinRoomCallBack);
                    WhiteboardJoinRoom();
                }
                //加在学生和老师基本信息（测试阶段）
                var userInfo = UserInfoProviderBase.CurrentUser.UserBaseInfo;
                // The local user is recorded under their own id, so later lookups by id for join,
                // leave and sign-in find them without a service request. GetUserInfoByUid checks
                // this same record first.
                LiveGlobalInfoProvider.UserBriefRecord.Add(userInfo.id, new UserBriefInfo
                {
                    UserAvater = userInfo.avatar,
                    UserId = userInfo.id,
                    UserName = userInfo.realName,
                    UserType = userInfo.type
                });
                // The chat room is set up last, after the local user is in the record.
                InitChatRoom();
            };
            // Invoke blocks the caller until the whole action has run on the UI thread.
            Application.Current.Dispatcher.Invoke(action);

        }

        /// <summary>
        /// 注册基本回调
        /// </summary>
        private void RegisterCallBackAfterLogin()
        {
            // The session status object built by RegisterCallBack carries the network, join/leave
            // and connection-error handlers.
            LivingCore.SetSessionStatusCb(RegisterCallBack());
            // Local frames arrive as ready BitmapImages through this event, while remote frames
            // arrive as raw buffers in VideoDataHandler.
            LivingCore.LocalVedioDataRecivedEvent += LivingCoreOnLocalVedioDataRecivedEvent;
            LivingCore.SetVedioCaptureDataCallBack();
            LivingCore.SetAudioCaptureDataCallBack(AudioCaptureCallBack);
            LivingCore.SetRemoteVideoCaptureDataCallBack(VideoDataHandler);
            LivingCore.SetRemoteAudioCaptureDataCallBack(AudioDataHandler);
        }

        private void LivingCoreOnLocalVedioDataRecivedEvent(object sender, BitmapImage bitmapImage)
        {
            // Finds the slot that already holds the local user. SingleOrDefault throws if two
            // slots carry the same id.
            var viewModel =
                LiveCameraViewModel.UserAvaterViewModels.Values.SingleOrDefault(
                    s => s.UserId.Equals(UserInfoProviderBase.CurrentUser.UserBaseInfo.id));
            if (viewModel != null)
            {
                viewModel.CameraImageSource = bitmapImage;
            }
            else
            {
                // When no slot holds the local user yet, the first local frame claims the role's
                // fixed slot through InitLocalLiveCameraViewModel.
                InitLocalLiveCameraViewModel(bitmapImage);
            }
            // When the local user is the one enlarged, the same frame is mirrored into the
            // enlarged view.
            if (!string.IsNullOrEmpty(_currentExpandAvaterUserId) && UserInfoProviderBase.CurrentUser.UserBaseInfo.id.Equals(_currentExpandAvaterUserId))
            {
                _expandImage.Source = bitmapImage;
            }
        }

        /// <summary>
        /// 本地音频数据回调
        /// </summary>
        /// <param name="time">时间戳(毫秒)</param>
        /// <param name="data">音频数据</param>
        /// <param name="size">数据大小</param>
        /// <param name="rate">采样率</param>
        private void AudioCaptureCallBack(ulong time, IntPtr data, uint size, int rate)
        {
            var player = new SoundPlayer();
        }

        /// <summary>
        /// 创建房间回调
        /// </summary>
        /// <param name="code">返回码 见： https://dev.yunxin.163.com/docs/interface/直播_视频会议互动白板/Windows/API文档/VChat/VChatServerAPI?#code-description</param>
        /// <param name="channelId">	房间id;</param>
        /// <param name="jsonExtension">扩展字段</param>
        /// <param name="userData">上层传进来的数据</param>
        private void CreateRoomCallBack(int code, long channelId, string jsonExtension, IntPtr userData)
        {
            // Codes 200 and 417 are both treated as success, so the teacher joins in either case.
            // Any other code only shows a failure notice and leaves the room unjoined.
            if (code == 200 || code == 417)
            {
                //创建房间成功，进入房间
                var cameraType = UserInfoProviderBase.CurrentUser.UserBaseInfo.type == UserAccountType.Teacher
                    ? LiveClientRole.Host
                    : LiveClientRole.Player;
                // Only the teacher path reaches here, so the role is Host. This join passes the
                // RTMP push URL and shares JoinRoomCallBack with the student path.
                LivingCore.JoinRoom(_sessionId, _roomName, LiveGlobalInfoProvider.ReadyForClassModel.PushRtmpUrl, cameraType, NIMVChatVideoQuality.kNIMVChatVideoQualityNormal, JoinRoomCallBack);
            }
            else
            {
                NotifyWithOutAction(LiveCommonMessageType.Normal, "创建虚拟教室房间失败，请退出后重新进入！");
            }
        }

        /// <summary>
        /// 加入房间回调
        /// </summary>
        /// <param name="code">返回码 见： https://dev.yunxin.163.com/docs/interface/直播_视频会议互动白板/Windows/API文档/VChat/VChatServerAPI?#code-description</param>
        /// <param name="channelId">房间id</param>
        /// <param name="jsonExtension">扩展字段</param>
        /// <param name="userData">上层传进来的数据</param>
        private void JoinRoomCallBack(int code, long channelId, string jsonExtension, IntPtr userData)
        {
            // Only 200 counts as a successful join. On failure the stream is never started,
            // _isStartLive stays false and Release skips EndLive.
            if (code != 200)
            {
                NotifyWithOutAction(LiveCommonMessageType.Normal, "加入房间失败，请退出后重新进入！");
                return;
            }
            // StartLive receives the layout type and the user's type. _isStartLive then records
            // that Release must call EndLive.
            LivingCore.StartLive(_liveType, UserInfoProviderBase.CurrentUser.UserType);
            _isStartLive = true;
            if (UserInfoProviderBase.CurrentUser.UserBaseInfo.type == UserAccountType.Teacher)
            {
                // Invoke with an async lambda returns once the lambda reaches its first await, so
                // this SDK callback doesn't wait for the time request. The countdown then
                // continues on the UI thread.
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    await EnterVirtualRoomStartCountDown();
                });
            }
            else
            {
                // Students get their own countdown chain, which has no wait-for-students or rest
                // handling.
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    await StudentCountDown();
                });
            }
        }

        /// <summary>
        /// 远程音频数据回调
        /// </summary>
        /// <param name="time">时间戳(毫秒)</param>
        /// <param name="data">音频数据</param>
        /// <param name="size">数据大小</param>
        /// <param name="rate">采样率</param>
        private void AudioDataHandler(ulong time, IntPtr data, uint size, int rate)
        {
        }

        /// <summary>
        /// 远程视频数据回调
        /// </summary>
        /// <param name="time">时间戳(毫秒)</param>
        /// <param name="data">视频数据,BGRA格式</param>
        /// <param name="size">数据大小</param>
        /// <param name="width">图像宽</param>
        ///  <param name="height">图像高</param>
        ///  <param name="jsonExtension">音视频扩展字段</param>
        private void VideoDataHandler(ulong time, IntPtr data, uint size, uint width, uint height, string jsonExtension)
        {
            // JObject.Parse throws on malformed extension JSON, and that exception escapes into
            // the SDK callback.
            var extension = JObject.Parse(jsonExtension);
            var nimUid = extension["uid"].ToString();
            // The account, not the uid, is the key for matching camera slots. It is also used as
            // both ids when a new slot is created.
            var userAccount = extension["account"].ToString();
            //拷贝渲染数据为Argb格式
            var bitmap = Compatibility.CreateBitmapFromIntPtr(data, (int)size, (int)width, (int)height);
            //鉴于buff内存仅约定渲染时可自由使用,退出帮定此方法后被C++层释放,因此;此处需要拷贝出一个新的内存地址来存储数据
            var iamge = Compatibility.BitmapToBitmapImage(bitmap);
            // Freezing makes the image immutable, so it can be built on the SDK thread and then
            // used on the UI thread inside the dispatcher call below.
            iamge.Freeze();
            bitmap.Dispose();
            // Camera slots and _expandImage are bound to UI elements, hence the dispatcher hop.
            // Invoke blocks this callback until the lambda's first await.
            Application.Current.Dispatcher.Invoke(async () =>
            {
                var viewModel =
                LiveCameraViewModel.UserAvaterViewModels.Values.SingleOrDefault(
                    s => s.UserId.Equals(userAccount));
                if (viewModel != null)
                {
                    viewModel.CameraImageSource = iamge;
                }
                else
                {
                    // A frame from an account with no slot yet creates one. The user is looked up
                    // with the account as both the NIM id and the service id, and this frame
                    // becomes the slot's first image.
                    await InitRemoteLiveCameraViewModel(userAccount, userAccount, iamge);
                }
                //更新放大后的用户头像
                if (!string.IsNullOrEmpty(_currentExpandAvaterUserId) && userAccount.Equals(_currentExpandAvaterUserId))
                {
                    // Keeps the enlarged view live while this account is the selected one.
                    _expandImage.Source = iamge;
                }
            });
        }

        /// <summary>
        /// 注册回调
        /// </summary>
        /// <returns></returns>
        private NIMVChatSessionStatus RegisterCallBack()
        {
            // A new status object is built on each call, and RegisterCallBackAfterLogin passes it
            // straight to the SDK.
            var mySession = new NIMVChatSessionStatus();
            //连接状态通知回调
            mySession.onSessionNetStatus += OnSessionNetStatus;
            //用户加入通知回调/离开通知回调（区分当前是学生还是老师）
            mySession.onSessionPeopleStatus += (id, uid, status) => Application.Current.Dispatcher.InvokeAsync(async () => await OnSessionPeopleStatus(id, uid, status));
            //直播异常通知回调
            mySession.onSessionConnectNotify += OnSessionConnectNotify;
            // The join/leave handler queues OnSessionPeopleStatus on the UI dispatcher, so the SDK
            // does not wait for the user lookup to finish.
            return mySession;
        }

        /// <summary>
        /// 直播异常通知
        /// </summary>
        /// <param name="channelId">频道ID</param>
        /// <param name="code"><see cref="NIMVChatConnectErrorCode"/></param>
        /// <param name="recordFile">录制文件名</param>
        /// <param name="videoRecordFile">视频录制文件名</param>
        private void OnSessionConnectNotify(long channelId, int code, string recordFile, string videoRecordFile)
        {
            // Maps each connection code to a user-visible notice through NotifyWithOutAction; all
            // of these notices use the Normal popup type.
            switch ((NIMVChatConnectErrorCode)code)
            {
                case NIMVChatConnectErrorCode.kNIMVChatConLinkDied:
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "直播链接已断开");
                    break;
                case NIMVChatConnectErrorCode.kNIMVChatConStartFailed:
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "启动失败");
                    break;
                case NIMVChatConnectErrorCode.kNIMVChatConErrorTimeOut:
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "链接超时");
                    break;
                case NIMVChatConnectErrorCode.kNIMVChatConErrorWrongRoomMode:
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "会议模式错误");
                    break;
                case NIMVChatConnectErrorCode.kNIMVChatConErrorNotRtmpRole:
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "非rtmp用户加入rtmp频道");
                    break;
                case NIMVChatConnectErrorCode.kNIMVChatConErrorBeyondMaxLimit:
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "超过频道人数限制");
                    break;
                case NIMVChatConnectErrorCode.kNIMVChatConErrorAlreadyZhubo:
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "已存在一个主播");
                    break;
                case NIMVChatConnectErrorCode.kNIMVChatConErrorWrongMutipiParam:
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "主播自定义布局错误");
                    break;
                case NIMVChatConnectErrorCode.kNIMVChatConErrorInvalidParam:
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "参数错误");
                    break;
                case NIMVChatConnectErrorCode.kNIMVChatConErrorDesKey:
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "密码加密错误");
                    break;
                case NIMVChatConnectErrorCode.kNIMVChatConErrorUnknown:
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "错误请求");
                    break;
                case NIMVChatConnectErrorCode.kNIMVChatConErrorServerInternal:
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "云信 服务器内部错误");
                    break;
                case NIMVChatConnectErrorCode.kNIMVChatConErrorSenderFailed:
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "发起失败");
                    break;
                case NIMVChatConnectErrorCode.kNIMVChatConNotifyLinkDied:
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "直播链接断开");
                    break;
                case NIMVChatConnectErrorCode.kNIMVChatConNotifyIncompatibleLowVersion:
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "本人SDK版本太低 不兼容");
                    break;
                case NIMVChatConnectErrorCode.kNIMVChatConNotifyIncompatibleHighVersion:
                    NotifyWithOutAction(LiveCommonMessageType.Normal, "对方SDK版本太低 不兼容");
                    break;
                // Success and logout are expected codes and show nothing.
                case NIMVChatConnectErrorCode.kNIMVChatConSuccess:
                case NIMVChatConnectErrorCode.kNIMVChatConLogout:
                    break;
                default:
                    // Any value not listed above shows nothing.
                    break;
            }
        }

        /// <summary>
        /// 客户端连接断开
        /// </summary>
        private void OnClientConnectLost()
        {
            // Connection loss is only relayed, as an empty model on LiveConnectionLostNotify;
            // reacting to it is left to the subscribers.
            Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.LiveConnectionLostNotify);
        }

        /// <summary>
        /// 客户端重新连接
        /// </summary>
        private void OnClientReConnection()
        {
            // Relogin is relayed the same way, on LiveReconnectionNotify.
            Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.LiveReconnectionNotify);
        }
        /// <summary>
        /// 连接状态变化
        /// </summary>
        /// <param name="channelId">频道ID</param>
        /// <param name="status"><see cref="NIMSessionNetStatus"/></param>
        /// <param name="uid">酷信账号ID通知时忽略.POINT2POINT下对端账号ID,ROOMMODE下指定账号通知,如果是GROUPMODE下，该参数为空</param>
        private void OnSessionNetStatus(long channelId, int status, string uid)
        {
            //没有用到
        }

        /// <summary>
        /// 用户离开房间回调
        /// </summary>
        /// <param name="channelId">频道ID</param>
        /// <param name="uid">用户UID</param>
        /// <param name="status"><see cref="NIMVChatTransmisson"/></param>
        private void OnPeopleSessionStatus(long channelId, string uid, int status)
        {
            //没有用到
        }

        /// <summary>
        /// 用户加入离开通知回调
        /// </summary>
        /// <param name="channelId">频道ID</param>
        /// <param name="uid">用户UID</param>
        /// <param name="status"><see cref="NIMVChatTransmisson"/></param>
        private async Task OnSessionPeopleStatus(long channelId, string uid, int status)
        {
            // Only the in and out transmission states are handled; any other status value does
            // nothing.
            switch (status)
            {
                case (int)NIMVChatTransmisson.kNIMVChatTransIn:
                    //成功加入房间
                    var userInfo = await GetUserInfoByUid(uid, uid);
                    if (userInfo == null)
                    {
                        break;
                    }
                    // GetUserInfoByUid has just placed this uid in UserBriefRecord, from the cache
                    // or from the service, so the indexer reads that entry. DataInfo is replaced
                    // with the join text.
                    DataInfo = $"用户{LiveGlobalInfoProvider.UserBriefRecord[uid].UserName}加入房间";
                    // The service path adds the entry without touching IsUserOnline, so it is set
                    // here explicitly.
                    LiveGlobalInfoProvider.UserBriefRecord[uid].IsUserOnline = true;
                    //发送消息
                    Messenger.Default.Send(new MessengerTransmissionModel
                    {
                        TransmissionData = LiveGlobalInfoProvider.UserBriefRecord[uid].UserName
                    }, ConfigurationHelper.LiveUserJoin);
                    // Example: a record holding the teacher, two online students and one student
                    // who left gives 2.
                    CurrrentStudentNumber = LiveGlobalInfoProvider.UserBriefRecord.Count(s => (s.Value.UserType == UserAccountType.Student && s.Value.IsUserOnline));
                    // In the larger layout no slot is claimed on join. Those users get a slot when
                    // their first video frame reaches VideoDataHandler.
                    if (_liveType != NimLiveType.SpecificationGreaterThanThree)
                    {
                        var viewModel =
                            LiveCameraViewModel.UserAvaterViewModels.Values.FirstOrDefault(
                                s => s.UserId.Equals(uid));
                        // A slot is only claimed if none already carries this uid, so a returning
                        // user keeps their old slot.
                        if (viewModel == null)
                        {
                            await InitRemoteLiveCameraViewModel(uid, uid);
                        }
                    }
                    break;
                case (int)NIMVChatTransmisson.kNIMVChatTransOut:
                    //成功离开房间
                    LiveGlobalInfoProvider.UserBriefRecord[uid].IsUserOnline = false;
                    // The entry stays in UserBriefRecord, now flagged offline, so a later rejoin
                    // is answered from the cache. The leave is announced with the user's name.
                    Messenger.Default.Send(new MessengerTransmissionModel()
                    {
                        TransmissionData = LiveGlobalInfoProvider.UserBriefRecord[uid].UserName
                    }, ConfigurationHelper.LiveUserLeave);
                    // Only the slot's image is reset. The slot keeps the user's id and stays
                    // initialized, so it is not handed to the next student.
                    NotifyUserLeaveRoom(uid);
                    CurrrentStudentNumber = LiveGlobalInfoProvider.UserBriefRecord.Count(s => (s.Value.UserType == UserAccountType.Student && s.Value.IsUserOnline));
                    //如果为学生，则进行提示等待
                    if (UserInfoProviderBase.CurrentUser.UserType == UserAccountType.Student &&
                        LiveGlobalInfoProvider.UserBriefRecord[uid].UserType == UserAccountType.Teacher)
                    {
                        // Only a student who sees the teacher leave gets this waiting notice; a
                        // student leaving produces no popup.
                        NotifyWithOutAction(LiveCommonMessageType.Normal, "教师已离开教室，请等待教师重新进入！");
                    }
                    break;
            }
        }

        /// <summary>
        /// 初始化直播UI
        /// </summary>
        private void InitLocalLiveCameraViewModel(BitmapImage iamge)
        {
            // Each role has a fixed slot for its own camera: the teacher goes to Centre and a
            // student to LeftBottom.
            if (UserInfoProviderBase.CurrentUser.UserBaseInfo.type == UserAccountType.Teacher)
            {
                //初始化为老师画面
                LiveCameraViewModel.UserAvaterViewModels[CameraPosition.Centre].CameraImageSource = iamge;
                LiveCameraViewModel.UserAvaterViewModels[CameraPosition.Centre].UserType = UserAccountType.Teacher;
                LiveCameraViewModel.UserAvaterViewModels[CameraPosition.Centre].UserName =
                    UserInfoProviderBase.CurrentUser.UserBaseInfo.realName;
                // IsInitedSource marks the slot as taken, so InitRemoteLiveCameraViewModel skips
                // it when placing other students.
                LiveCameraViewModel.UserAvaterViewModels[CameraPosition.Centre].IsInitedSource = true;
                LiveCameraViewModel.UserAvaterViewModels[CameraPosition.Centre].UserId =
                    UserInfoProviderBase.CurrentUser.UserBaseInfo.id;
            }
            else
            {
                //初始化为学生画面
                LiveCameraViewModel.UserAvaterViewModels[CameraPosition.LeftBottom].CameraImageSource = iamge;
                LiveCameraViewModel.UserAvaterViewModels[CameraPosition.LeftBottom].UserType =
                    UserAccountType.Student;
                LiveCameraViewModel.UserAvaterViewModels[CameraPosition.LeftBottom].UserName =
                    UserInfoProviderBase.CurrentUser.UserBaseInfo.realName;
                LiveCameraViewModel.UserAvaterViewModels[CameraPosition.LeftBottom].IsInitedSource = true;
                LiveCameraViewModel.UserAvaterViewModels[CameraPosition.LeftBottom].UserId =
                    UserInfoProviderBase.CurrentUser.UserBaseInfo.id;
            }
        }

        /// <summary>
        /// 初始化直播UI
        /// </summary>
        /// <param name="nimUserId">云信用户ID</param>
        /// <param name="userId">后台的用户ID</param>
        /// <returns></returns>
        private async Task InitRemoteLiveCameraViewModel(string nimUserId, string userId,BitmapImage iamge = null)
        {
            // Resolves the user through the cache or the service before choosing a slot. The
            // remote user's type decides the slot, not the local user's role.
            var userInfo = await GetUserInfoByUid(nimUserId, userId);
            if (userInfo == null)
            {
                return;
            }
            // A remote teacher always goes to Centre and replaces whatever that slot held.
            if (userInfo.UserType == UserAccountType.Teacher)
            {
                SetLiveCameraViewModel(CameraPosition.Centre, iamge, userInfo.UserType, userInfo.UserName,
                    userInfo.UserId);
            }
            else
            {
                //为学生配置
                if (!LiveCameraViewModel.UserAvaterViewModels[CameraPosition.LeftBottom].IsInitedSource)
                {
                    // Students fill LeftBottom, then RightBottom, then LeftTop. Example: with a
                    // local student in LeftBottom, remote student A goes to RightBottom and B to
                    // LeftTop, and a third remote student gets no slot.
                    SetLiveCameraViewModel(CameraPosition.LeftBottom, iamge, userInfo.UserType, userInfo.UserName,
                    userInfo.UserId);
                }
                else
                {
                    if (!(LiveCameraViewModel.UserAvaterViewModels[CameraPosition.RightBottom]).IsInitedSource)
                    {
                        SetLiveCameraViewModel(CameraPosition.RightBottom, iamge, userInfo.UserType, userInfo.UserName,
                            userInfo.UserId);
                    }
                    else
                    {
                        if (!(LiveCameraViewModel.UserAvaterViewModels[CameraPosition.LeftTop]).IsInitedSource)
                        {
                            SetLiveCameraViewModel(CameraPosition.LeftTop, iamge, userInfo.UserType, userInfo.UserName,
                                userInfo.UserId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 配置直播viewModel
        /// </summary>
        private void SetLiveCameraViewModel(CameraPosition position, BitmapImage iamge, UserAccountType type,
            string userName, string userId)
        {
            // The image is only replaced when one is given, so a join-triggered placement made
            // before any frame keeps the slot's current image.
            if (iamge != null)
            {
                LiveCameraViewModel.UserAvaterViewModels[position].CameraImageSource = iamge;
            }
            LiveCameraViewModel.UserAvaterViewModels[position].UserType = type;
            LiveCameraViewModel.UserAvaterViewModels[position].UserName = userName;
            LiveCameraViewModel.UserAvaterViewModels[position].UserId = userId;
            // Set last, after the identity fields, to mark the slot as taken.
            LiveCameraViewModel.UserAvaterViewModels[position].IsInitedSource = true;

        }     
        /// <summary>
        /// 通过nim返回的uid获取用户基本信息
        /// </summary>
        /// <param name="nimUserId">nim用户ID</param>
        /// <param name="userId">后台传来的用户ID</param>
        /// <returns>通过后台请求得到的基本信息</returns>
        private async Task<UserBriefInfo> GetUserInfoByUid(string nimUserId, string userId)
        {
            // UserBriefRecord is keyed by the NIM id, while the service is queried by the back-end
            // id. Every caller in this class passes the same string for both.
            if (LiveGlobalInfoProvider.UserBriefRecord.ContainsKey(nimUserId))
            {
                //如果已经寻找到值
                LiveGlobalInfoProvider.UserBriefRecord[nimUserId].IsUserOnline = true;
                // A cache hit also marks the user online, so a rejoin is reflected even before the
                // join handler sets the flag again.
                return LiveGlobalInfoProvider.UserBriefRecord[nimUserId];
            }
            try
            {
                // On a miss, the service result is cached under the NIM id before it is returned.
                var result = await GetUserInfoByUidFromService(userId);
                if (result == null)
                {
                    return null;
                }
                if (LiveGlobalInfoProvider.UserBriefRecord.ContainsKey(nimUserId))
                {
                    return LiveGlobalInfoProvider.UserBriefRecord[nimUserId];
                }
                LiveGlobalInfoProvider.UserBriefRecord.Add(nimUserId, result);
                return result;
            }
            catch (Exception)
            {
                // Any exception from the request or from adding to the record yields null instead
                // of propagating.
                return null;
            }
        }

        /// <summary>
        /// 用户离开通知UI显示
        /// </summary>
        /// <param name="userId">nim用户</param>
        private void NotifyUserLeaveRoom(string userId)
        {
            // Matches on user id and throws if two slots share it; a user without a slot is
            // ignored.
            var viewModel =
                LiveCameraViewModel.UserAvaterViewModels.Values.SingleOrDefault(
                    s => s.UserId.Equals(userId));
            if (viewModel == null)
            {
                return;
            }
            // The placeholder picture comes from the application resource LiveCameraDefaultImage,
            // and FindResource throws if that key is missing.
            viewModel.CameraImageSource = (BitmapImage)Application.Current.FindResource("LiveCameraDefaultImage");
        }

        /// <summary>
        /// 通过服务请求获取用户基本信息
        /// </summary>
        /// <param name="userId">后台资源请求用户Id</param>
        /// <returns></returns>
        private async Task<UserBriefInfo> GetUserInfoByUidFromService(string userId)
        {
            UserBriefInfo userInfoModel = null;
            // The wrapper runs the service call and passes its result model to the handler.
            // userInfoModel stays null unless that model reports success.
            await CommandWrapper.Wrapper(async () => await _liveService.GetStudentBriefInfoByUserId(userId),
                model =>
                {
                    if (!model.Success)
                    {
                        // On failure, the service's reason is published on TokenExceptionHandler
                        // and the method returns null.
                        Messenger.Default.Send(model.Reason, ConfigurationHelper.TokenExceptionHandler);
                        return;
                    }
                    userInfoModel = model.Result;
                });
            return userInfoModel;
        }

        #region 创建白板回调

        /// <summary>
        /// 创建白板首页
        /// </summary>
        private void CreateWhitebordHome()
        {
            // Only teachers create the whiteboard room; the join follows in
            // WhiteboardCreateRoomCallBack.
            LivingCore.CreateWhiteboardRoom(_roomName, WhiteboardCreateRoomCallBack);
        }

        private void WhiteboardJoinRoom()
        {
            // Students call this directly from InitComponent, and teachers call it after a
            // successful create. Both paths end in WhitebordJoinRoomCallBack.
            LivingCore.JoinWhiteboardRoom(_roomName, WhitebordJoinRoomCallBack);
        }

        /// <summary>
        /// 发送白板数据
        /// </summary>
        /// <param name="data">白板JSON数据</param>
        public void SendWhitboardData(string data)
        {
            // Copies the JSON into an unmanaged ANSI buffer for the SDK. _whiteboardSessionId is
            // only set after a successful whiteboard join and is null before that.
            var intPtr = Marshal.StringToHGlobalAnsi(data);
            try
            {
                LivingCore.WhiteboardSendData(_whiteboardSessionId, intPtr, data.Length);
            }
            finally
            {
                Marshal.FreeHGlobal(intPtr);
            }
        }

        /// <summary>
        /// 设置白板数据回调
        /// </summary>
        private void WhitboardSetReciveDataCallBakc()
        {
            // Registered only after a successful join, so no data is handled before the session id
            // is known.
            LivingCore.WhiteboardSetReciveDataCallBack(WhiteboardReciveDataCallBack);
        }

        /// <summary>
        /// 退出白板
        /// </summary>
        public void WhiteboardHangUp()
        {
           // The hang-up result is ignored by an empty callback. Release calls this even when the
           // whiteboard join never succeeded.
           LivingCore.HangupWhiteboard(_whiteboardSessionId,(wCode,wId)=>{});
        }

        /// <summary>
        /// 创建白板房间回调
        /// </summary>
        /// <param name="code">见：https://dev.yunxin.163.com/docs/interface/直播_视频会议互动白板/Windows/API文档/VChat/VChatServerAPI?#code-description</param>
        /// <param name="jsonExtension">相关信息</param>
        /// <param name="userData">用户数据</param>
        private void WhiteboardCreateRoomCallBack(int code, string jsonExtension, IntPtr userData)
        {
            // As with the video room, codes 200 and 417 both lead to joining, and other codes show
            // a failure notice.
            if (code == 200 || code == 417)
            {
                WhiteboardJoinRoom();
            }
            else
            {
                NotifyWithOutAction(LiveCommonMessageType.Normal,"白板房间创建失败，请退出后重新进入！");
            }
        }

        private void WhitebordJoinRoomCallBack(int code, string sessionId, string jsonExtension, IntPtr userData)
        {
            // On success the session id is stored first, because the receive filter and
            // SendWhitboardData both depend on it; the receive and connection callbacks are
            // registered after that.
            if (code == 200)
            {
                _whiteboardSessionId = sessionId;
                WhitboardSetReciveDataCallBakc();
                LivingCore.SetWhitboardConnectionCallBack(WhiteboardConnctionNotify);
                return;
            }
            // A failed join is reported to students as the teacher not being in the classroom, and
            // to teachers as a join failure.
            if (UserInfoProviderBase.CurrentUser.UserType == UserAccountType.Student)
            {
                NotifyWithOutAction(LiveCommonMessageType.Normal, "老师不在教室，请退出后重新进入！");
                return;
            }
            NotifyWithOutAction(LiveCommonMessageType.Normal, "白板房间加入失败，请退出后重新进入！");
        }

        /// <summary>
        /// 白板连接状态回调
        /// </summary>
        private void WhiteboardConnctionNotify(string sessionId, int channelType, int code)
        {
            // The first 200 status publishes WhiteboardJoinRoomSuccess. _isSendSyncMessage keeps
            // later 200 statuses, such as those after a reconnect, from publishing it again.
            if (code == 200 && !_isSendSyncMessage)
            {
                Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.WhiteboardJoinRoomSuccess);
                _isSendSyncMessage = true;
            }
            // Every non-200 status shows a notice that carries the raw code.
            if (code != 200)
            {
                NotifyWithOutAction(LiveCommonMessageType.Normal,
                    "白板通道链接异常，状态码：" + code);
            }
        }

        /// <summary>
        /// 得到push的数据
        /// </summary>
        /// <param name="sessionId">session标识(加入房间回调)</param>
        /// <param name="channelType">rts通道类型(暂时不会出现白板通道)</param>
        /// <param name="uid">发送者类似uid</param>
        /// <param name="data">数据指针</param>
        /// <param name="size">数据长度</param>
        private void WhiteboardReciveDataCallBack(string sessionId, int channelType, string uid, IntPtr data, int size)
        {
            // Data for any other session id is dropped, including anything that arrives before the
            // join stored the id.
            if (sessionId != _whiteboardSessionId)
            {
                return;
            }
            // Copies exactly size bytes from the native buffer into a managed string, so the
            // pointer is not used after this callback returns.
            var pushStr = Marshal.PtrToStringAnsi(data, size);
            // Whiteboard content is not parsed here. The sender's uid and the raw text go out
            // together as a tuple on WhiteBoardRecivedData.
            Messenger.Default.Send(new MessengerTransmissionModel
            {
                TransmissionData = new Tuple<string, string>(uid, pushStr)
            }, ConfigurationHelper.WhiteBoardRecivedData);
        }
        #endregion

        /// <summary>
        /// 注册消息
        /// </summary>
        public void MessengerRegister()
        {
            // Enlarge requests arrive through the messenger rather than a command, and payloads
            // that aren't an ExpandModel are ignored.
            Messenger.Default.Register<MessengerTransmissionModel>(this, ConfigurationHelper.LiveRoomExpandUserAvater,
                    model =>
                    {
                        var expandModel = model.TransmissionData as ExpandModel;
                        if (expandModel == null)
                            return;
                        // The current frame is shown at once, and the id is remembered so that
                        // later frames for that user keep refreshing the enlarged view.
                        _expandImage.Source = expandModel.CurrentBitMapImage;
                        _currentExpandAvaterUserId = expandModel.CurrentUserId;
                        HideWhiteboard();
                    });
        }

        /// <summary>
        /// 进入虚拟教师房间后的倒计时
        /// </summary>
        private async Task EnterVirtualRoomStartCountDown()
        {
            // Example: entering a 14:00 class at 14:05:30 passes 330 elapsed seconds to
            // StartClass.
            var serverTime = await TimeProvider.GetCurrentTimeAsync(true);
            var currentTime = serverTime;
            //进入教室时间大于等于排课时间
            if (currentTime >= _readyForClassModel.StartTime)
            {
                //进行倒计时课程结束
                await StartClass(Convert.ToInt32((currentTime - _readyForClassModel.StartTime).TotalSeconds));
            }
            else
            {
                //进行倒计时开始课程
                var firstCountDown = Convert.ToInt32((_readyForClassModel.StartTime - currentTime).TotalSeconds);
                // Before the scheduled start, a countdown of the remaining seconds runs first,
                // e.g. 120 when entering at 13:58 for 14:00. When it stops, the class starts with
                // 0 elapsed seconds.
                _startClassCountDown = new CountDown(firstCountDown);
                //停止后开始(课程开始)
                _startClassCountDown.OnStop += async (sender, args) => await StartClass(0);
                _startClassCountDown.Start();
            }
        }

        /// <summary>
        /// 开始进入上课倒计时状态 
        /// </summary>
        /// <param name="lateSeconds">一共讲课使用的时间</param>
        private async Task StartClass(int lateSeconds)
        {
            // Entering at or after the scheduled end starts nothing: no class countdown, no delay
            // panel and no automatic close. Example: 90 minutes is 5400 seconds, so any elapsed
            // value of 5400 or more returns here.
            if (_readyForClassModel.ClassTotalTime * 60 <= lateSeconds)
            {
                return;
            }
            //课程进入后初始化直播画面
            await Task.Delay(0);
            var totalSeconds = _readyForClassModel.ClassTotalTime * 60;
            // Remaining class time, e.g. 5400 - 330 = 5070 seconds when entering five and a half
            // minutes late.
            var lastSeconds = totalSeconds - lateSeconds;
            //小于10秒提示并自动关闭页面，然后倒计时显示面板
            _startClassCountDown = new CountDown(lastSeconds);
            // The waiting window in seconds, compared against the elapsed time on every tick.
            var waitMaxSeconds = _readyForClassModel.WaitMaxMinute * 60;
            // Index of the lesson in progress, counting a lesson plus its rest as one period.
            // Example: PreClassTime 40 and RestTime 10 give a 3000-second period, so 330 elapsed
            // seconds is lesson 0 and 3200 is lesson 1. If both settings are 0, this divides by
            // zero.
            var currentCourseNumber = lateSeconds / ((_readyForClassModel.PreClassTime + _readyForClassModel.RestTime) * 60);
            // On each tick, totalSeconds minus CurrentSecond is read as the seconds since the
            // scheduled start. That is why lateSeconds was subtracted from the initial count.
            _startClassCountDown.OnSecodChanged += async (sender, args) =>
            {
                //课程开始指定时间（例如十五分钟）
                if (_readyForClassModel.WaitMaxMinute > 0
                    && waitMaxSeconds == totalSeconds - _startClassCountDown.CurrentSecond)
                {
                    //等待超过（十五分钟）
                    if (LiveGlobalInfoProvider.UserBriefRecord.Count(s => s.Value.UserType == UserAccountType.Student) <= 0)
                    {
                        // Fires only on the tick where the elapsed time equals the waiting window.
                        // Any student entry in the record counts, online or not, so the close
                        // applies only when no student was ever recorded.
                        NotifyWithOutAction(LiveCommonMessageType.AutoCloseLive, $"{_readyForClassModel.WaitMaxMinute} 分钟内没有学生加入，10s后退出虚拟教室");
                        // Runs a 10-second panel that ends the live. The class countdown is
                        // stopped without raising OnStop, so the delay or close popup does not
                        // follow.
                        CourseToEndCountDown(10, true);
                        _startClassCountDown.StopNotRaiseEvent();
                    }
                }
                //课程有休息时间
                if (_readyForClassModel.RestTime > 0)
                {
                    // Seconds from the start to the end of lesson n: (PreClassTime × (n + 1) +
                    // RestTime × n) × 60. With 40 and 10, lesson 0 ends at 2400 and lesson 1 at
                    // 5400.
                    var nextStartSeconds = (_readyForClassModel.PreClassTime * (currentCourseNumber + 1) +
                                            _readyForClassModel.RestTime * currentCourseNumber) * 60;
                    //课程刚好到休息结束剩余时间
                    if (totalSeconds - _startClassCountDown.CurrentSecond == nextStartSeconds && totalSeconds != nextStartSeconds)
                    {
                        // Exactly at a lesson's end, a rest panel runs for RestTime minutes. No
                        // rest is given when that end is also the end of the class, e.g. 5400 in a
                        // 90-minute class.
                        NotifyWithOutAction(LiveCommonMessageType.Rest, $"第{currentCourseNumber + 1}节课结束, 可以休息{_readyForClassModel.RestTime} 分钟");
                        CourseToEndCountDown(_readyForClassModel.RestTime * 60, false);
                        // Advancing the lesson index moves nextStartSeconds forward, so neither
                        // branch fires again for the same rest.
                        currentCourseNumber++;
                    }
                    else if (totalSeconds - _startClassCountDown.CurrentSecond > nextStartSeconds &&
                        totalSeconds - _startClassCountDown.CurrentSecond <= nextStartSeconds + _readyForClassModel.RestTime * 60 && totalSeconds != nextStartSeconds)
                    {
                        // Covers entering during a rest. With a rest from 2400 to 3000 and 2700
                        // seconds elapsed, 300 seconds remain and the notice shows 5, since
                        // remainingTime / 60.0 is in minutes.
                        var remainingTime = nextStartSeconds + _readyForClassModel.RestTime * 60 -
                                            (totalSeconds - _startClassCountDown.CurrentSecond);
                        NotifyWithOutAction(LiveCommonMessageType.Rest, $"第{currentCourseNumber + 1}节课结束, 剩余休息时间：{remainingTime/60.0}");
                        CourseToEndCountDown(remainingTime, false);
                        currentCourseNumber++;
                    }
                }
                // A heartbeat goes out whenever CurrentSecond is a multiple of 120.
                if (_startClassCountDown.CurrentSecond % 120 == 0)
                {
                    await LiveGlobalInfoProvider.LiveHeartBeatTest();
                }
            };

            // Reaching zero normally leads to the delay or close popup; StopNotRaiseEvent, used in
            // the wait check and in Release, skips this step.
            _startClassCountDown.OnStop += async (sender, args) =>
            {
                await SetCountDownPopup();
            };
            _startClassCountDown.Start();
        }

        /// <summary>
        /// 倒计时弹出框配置
        /// </summary>
        /// <returns></returns>
        private async Task SetCountDownPopup()
        {
            // Task.Delay(0) is already complete, so the rest of the method runs synchronously.
            await Task.Delay(0);
            //当课程结束后
            if (_readyForClassModel.DelayMinute > 0)
            {
                //给予学生和老师延时提示
                NotifyWithOutAction(LiveCommonMessageType.Delay, $"课程已结束，您可以延时 {_readyForClassModel.DelayMinute} 分钟！");
                // With a delay allowance, a panel of DelayMinute minutes runs and ends the live
                // when it stops; e.g. 5 shows 05:00.
                CourseToEndCountDown(_readyForClassModel.DelayMinute * 60, true);
            }
            else
            {
                //通知即将关闭
                NotifyWithOutAction(LiveCommonMessageType.AutoCloseLive, "课程已结束，30s 后系统将会自动关闭！");
                // Without a delay allowance, the room closes after a fixed 30-second panel.
                CourseToEndCountDown(30, true);
            }
        }

        /// <summary>
        /// 课程根据剩余进度开始倒计时
        /// </summary>
        /// <param name="remainingSeconds">剩余冗余事件</param>
        /// <param name="isNeedToEndLive">倒计时结束是否退出直播</param>
        private void CourseToEndCountDown(int remainingSeconds, bool isNeedToEndLive)
        {
            // Example: 90 seconds gives min 1 and seconds 30, shown as "01" and "30".
            var min = remainingSeconds / 60;
            // More than 60 minutes (3660 seconds or more) returns with no panel and no countdown.
            // With isNeedToEndLive set, the live is then never ended from here. 3600 seconds still
            // shows as 60:00.
            if (min > 60)
            {
                return;
            }
            var seconds = remainingSeconds % 60;
            CountDownMinute = min >= 10 ? min.ToString() : $"0{min}";
            CountDownSeconds = seconds >= 10 ? seconds.ToString() : $"0{seconds}";
            // Each call replaces _showCountDown, and Release stops only the latest instance.
            _showCountDown = new CountDown(remainingSeconds);
            // flag and seconds are local copies, updated on every tick to drive the labels
            // separately from the CountDown's own count.
            var flag = min;
            var isStartCountDownPanelAnimation = false;
            _showCountDown.OnSecodChanged += (sender, args) =>
            {
                // Each tick decrements seconds first. When that drops below 0 with minutes left,
                // seconds restarts at 59 and both labels change. Example: 60 seconds starts as
                // min 1, seconds 0, and the first tick goes to -1, then to 59 with the minute
                // label "00".
                if (--seconds < 0)
                {
                    if (flag > 0)
                    {
                        seconds = 59;
                        CountDownMinute = (--flag) >= 10 ? flag.ToString() : $"0{flag}";
                        CountDownSeconds = seconds.ToString();
                    }
                }
                else
                {
                    CountDownSeconds = seconds >= 10 ? seconds.ToString() : $"0{seconds}";
                    // In the last minute, once 10 or fewer seconds are shown, the warning
                    // animation is requested once per panel.
                    if (flag == 0 && seconds <= 10 &&!isStartCountDownPanelAnimation)
                    {
                        Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.TokenStartWaringCountDownAnimation);
                        isStartCountDownPanelAnimation = true;
                    }
                }
            };
            // When the count ends, the panel is closed through a CloseCountDownPanel notice, and
            // the room close message follows only for panels that end the live.
            _showCountDown.OnStop += (sender, args) =>
            {
                NotifyWithOutAction(LiveCommonMessageType.CloseCountDownPanel, "");
                if (isNeedToEndLive)
                {
                    CallEndLive();
                }
            };
            _showCountDown.Start();
        }

        /// <summary>
        /// 基础消息通知
        /// </summary>
        private void NotifyWithOutAction(LiveCommonMessageType messgeType, string message)
        {
            // Every notice is sent on the same popup token; the message type, such as Rest, Delay
            // or AutoCloseLive, tells the popup how to present it.
            var messageModel = new CommonMessageModel()
            {
                CommonMessageType = messgeType,
                Message = message
            };
            Messenger.Default.Send(new MessengerTransmissionModel
            {
                TransmissionData = messageModel
            }, ConfigurationHelper.TokenLiveInfoPopup);
        }
        private void PlayVedio()
        {
            // The rest video path comes from the configuration file, and an empty or missing file
            // only shows a popup.
            var path = ConfigurationFileOperate.ConfigurationModel.VirtualRoomRestPlayVedioFilePath;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                // This payload is an InformationPopupViewModel, unlike the CommonMessageModel
                // payloads the other notices send on the same token.
                Messenger.Default.Send(new MessengerTransmissionModel
                {
                    TransmissionData = new InformationPopupViewModel
                    {
                        InfomationText = "播放文件不存在！",
                        IsOpen = true
                    }
                }, ConfigurationHelper.TokenLiveInfoPopup);
                return;
            }
            // Process.Start opens the file with the program the system associates with its type.
            Process.Start(path);
        }
        /// <summary>
        /// 学生进入虚拟后的倒计时
        /// </summary>
        private async Task StudentCountDown()
        {
            // Same branching as the teacher: a late entry goes straight to StudentStartClass with
            // the elapsed seconds, and an early entry waits out a start countdown first.
            var serverTime = await TimeProvider.GetCurrentTimeAsync(true);
            var currentTime = serverTime;
            //进入教室时间大于等于排课时间
            if (currentTime >= _readyForClassModel.StartTime)
            {
                //进行倒计时课程结束
                StudentStartClass(Convert.ToInt32((currentTime - _readyForClassModel.StartTime).TotalSeconds));
            }
            else
            {
                //进行倒计时开始课程
                var firstCountDown = Convert.ToInt32((_readyForClassModel.StartTime - currentTime).TotalSeconds);
                _startClassCountDown = new CountDown(firstCountDown);
                //停止后开始(课程开始)
                _startClassCountDown.OnStop += (sender, args) => StudentStartClass(0);
                _startClassCountDown.Start();
            }
        }

        /// <summary>
        /// 学生开始进入上课倒计时状态 
        /// </summary>
        /// <param name="lateSeconds">一共讲课使用的时间</param>
        private void StudentStartClass(int lateSeconds)
        {
            // Entering at or after the scheduled end starts no countdown and no automatic close.
            if (_readyForClassModel.ClassTotalTime * 60 <= lateSeconds)
            {
                return;
            }
            // Remaining class seconds, e.g. 5400 - 330 = 5070.
            var totalSeconds = _readyForClassModel.ClassTotalTime * 60 - lateSeconds;
            // Students get no delay popup. The delay allowance is folded into one countdown
            // instead, e.g. 5070 + 5 × 60 = 5370 seconds.
            var needDelay = _readyForClassModel.DelayMinute*60;
            //小于10秒提示并自动关闭页面，然后倒计时显示面板
            _startClassCountDown = new CountDown(totalSeconds+needDelay);
            _startClassCountDown.OnStop += (sender, args) =>
            {
                // After the class and the delay, a 30-second panel ends the live.
                NotifyWithOutAction(LiveCommonMessageType.AutoCloseLive, "课程已结束，30 秒后自动退出教室！");
                CourseToEndCountDown(30, true);
            };
            _startClassCountDown.Start();
        }

        /// <summary>
        /// 结束直播，释放内存
        /// </summary>
        public async Task Release()
        {
            // Both countdowns are stopped without raising OnStop, so no close message or follow-up
            // panel starts during teardown.
            _startClassCountDown?.StopNotRaiseEvent();
            _showCountDown?.StopNotRaiseEvent();
            LivingCore.LocalVedioDataRecivedEvent -= LivingCoreOnLocalVedioDataRecivedEvent;
            // EndLive runs only if the video join succeeded and StartLive was called.
            if (_isStartLive)
            {
                LivingCore.EndLive();
            }
            // The whiteboard and chat room are left either way, and then the server is told the
            // class has ended.
            WhiteboardHangUp();
            ChatRoomViewModel.ExitChatRoom();
            await LiveGlobalInfoProvider.EndClassNotifyServer();
        }

        public void CallEndLive()
        {
            // Every automatic close path ends here. This only publishes TokenCloseLiveRoom, so the
            // actual teardown depends on a subscriber calling Release.
            Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.TokenCloseLiveRoom);
        }
        #endregion
    }
}
