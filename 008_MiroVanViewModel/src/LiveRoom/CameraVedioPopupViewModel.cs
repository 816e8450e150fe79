/*
 * Runs the teacher's live room: a local camera preview through AForge, and a desktop-sharing video
 * session whose engine is reached through EngineProvider. Construction picks a camera and prepares
 * three remote video slots. StartAgoraEngine then attaches engine callbacks, starts screen
 * capture, registers the slots' window handles, loads audio devices and starts the lesson clock.
 * Engine callbacks bind each new remote uid to a free handle in _remoteViewHandler and tell the
 * view through Messenger tokens on the UI dispatcher. The timers chain in order: wait for the
 * start, run the lesson with break prompts, optionally run an end countdown, then StopCourse
 * reports the end, stops capture, leaves the session and closes the room.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AForge.Video;
using AForge.Video.DirectShow;
using AgroaInvoke;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Infrastructure.DI;
using MiroVan.IServices.Live;
using MiroVan.Model.Live;
using MiroVan.ViewModel.UserControl;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.ViewModel.LiveRoom
{
    /// <summary>
    /// Members have to be driven in order. CamOnNewFrame must run before a preview can start, and
    /// the device maps and the view-handle map are filled only by StartAgoraEngine.
    /// </summary>
    public class CameraVedioPopupViewModel : ViewModelBase
    {
        #region private FiledsTask 

        private bool _isOpenSetting;
        private readonly FilterInfoCollection _userWebCams;
        private VideoCaptureDevice _cam;
        /// <summary>
        /// Set only by the public CamOnNewFrame. StartPreview refuses to start the camera until it
        /// is true, so a frame sink is registered before frames flow.
        /// </summary>
        private bool _isSetNewFrmae;

        /// <summary>
        /// Fixed at construction and true only when at least one video input device was found then.
        /// Later list refreshes do not change it.
        /// </summary>
        private readonly bool _isHasCamare;
        /// <summary>
        /// True from StartPreview's Start call until StopPreView. It prevents a double start and a
        /// double unsubscribe.
        /// </summary>
        private bool _isStart;
        private bool _isOpenCamera;
        /// <summary>
        /// Frame sink supplied by the caller. The private CamOnNewFrame forwards each camera frame
        /// to it.
        /// </summary>
        private Action<object, NewFrameEventArgs> _actionToFrame;
        private FilterInfoCollection _cameraList;
        private string _selectedCameraName;
        /// <summary>
        /// Set by StopCourse. Until then, StopCourseAction uses the wording that warns the
        /// scheduled end has not yet come.
        /// </summary>
        private bool _isCourseEnd;
        /// <summary>
        /// Lesson schedule taken once from EngineProvider. Its start time, clock offset, lengths
        /// and break settings drive every countdown below.
        /// </summary>
        private readonly ReadyForClassModel _dynamicKeyModel = EngineProvider.DynamicKeyModel;

        private readonly VIDEO_PROFILE_TYPE _resolution = VIDEO_PROFILE_TYPE
            .VIDEO_PROFILE_1080P;

        /// <summary>
        /// Only this profile is assigned here. FirstRemoteVideoDecodedInstance skips all its work
        /// when the profile is live broadcasting.
        /// </summary>
        private CHANNEL_PROFILE_TYPE _channelProfileType = CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_COMMUNICATION;

        //存储Native Window对象和远程Uid值的对应关系。
        private readonly ConcurrentDictionary<IntPtr, uint> _remoteViewHandler = new ConcurrentDictionary<IntPtr, uint>();
        /// <summary>
        /// A uid of 0 marks a view handle in _remoteViewHandler as free. A handle holding any other
        /// value is bound to that remote user.
        /// </summary>
        private readonly uint _defaultUserId = 0;
        private CLIENT_ROLE_TYPE _clientRoleType = CLIENT_ROLE_TYPE.CLIENT_ROLE_BROADCASTER;

        private readonly RenderMode _remoteRenderModel = RenderMode.RENDER_MODE_FIT;

        /// <summary>
        /// Guards AgoraStartScreenCapture and AgoraStopScreenCapture so each engine call is made
        /// once per start/stop pair.
        /// </summary>
        private bool _isStartScreenCapture;

        /// <summary>
        /// Service used to report the class end and to look up student names by uid.
        /// </summary>
        private ILiveService _agroaService = IocManager.Current.ResolveOptional<ILiveService>();
        private bool _isLocalMuteAudio;
        private bool _isLocalMuteVedio;
        private bool _isToolKitRoomOpen;
        private bool _isChatRoomOpen;
        /// <summary>
        /// Device maps come from the engine in InitAudioInfo, and each selected name is checked
        /// against their keys.
        /// </summary>
        private Dictionary<string, string> _playbackDeviceDic;
        private string _playBackDeviceSelectedName;
        private int _currentPlaybackVolumn;
        private Dictionary<string, string> _recordingDeviceDic;
        private string _recordingDeviceSelectedName;
        private int _currentRecordingVolumn;
        /// <summary>
        /// Desktop window handle taken once at construction and passed to AgoraStartScreenCapture
        /// during engine setup.
        /// </summary>
        private readonly IntPtr _screenPtr = User32.GetDesktopWindow();
        /// <summary>
        /// Read once at construction and sent with the class-end report in EndClassNotifyServer.
        /// </summary>
        private readonly string _takeClassLogId = ParameterTransmissionHelper.GetParameter<string>("takeClassLogId");

        #endregion //private Fileds

        public CameraVedioPopupViewModel()
        {
            // CameraNameList must exist before CameraList is assigned, because the CameraList
            // setter appends every device name to it.
            CameraNameList = new ObservableCollection<string>();
            CameraList = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            // Assigning the saved name runs the SelectedCameraName setter against the fresh list.
            // A case-insensitive match creates a capture device and writes the name back to the
            // configuration, but no preview starts, since no frame sink is set and _isHasCamare is
            // still false.
            SelectedCameraName = ConfigurationFileOperate.ConfigurationModel.UseScreenCaptureCameraName;
            if (CameraList.Count > 0)
            {
                // Case-sensitive search for the saved camera among the listed devices.
                if (!string.IsNullOrEmpty(SelectedCameraName))
                {
                    for (var i = 0; i < CameraList.Count; i++)
                    {
                        if (CameraList[i].Name.Equals(SelectedCameraName))
                        {
                            _cam = new VideoCaptureDevice(CameraList[i].MonikerString);
                            SelectedCameraName = CameraList[i].Name;
                            break;
                        }
                    }
                }

                // When no device exists yet, because the saved name was empty or unmatched, the
                // first device is used. Assigning its name goes through the setter, which rebuilds
                // the device from the same moniker and saves that name.
                if (_cam == null)
                {
                    _cam = new VideoCaptureDevice(CameraList[0].MonikerString);
                    SelectedCameraName = CameraList[0].Name;
                }


                // Marks that a device exists. StartPreview checks this before using _cam.
                _isHasCamare = true;
            }

            OpenSettingCommand = new RelayCommand(() => { IsOpenSetting = true; });
            CloseSettingCommand = new RelayCommand(() => { IsOpenSetting = false; });
            // Rebuilds the device list and names, then reselects the previous camera only if it is
            // still listed. Reassigning the same name fails the setter's change check, so a
            // running preview is left alone.
            RefreshCameraListCommand = new RelayCommand(() =>
            {
                var temp = SelectedCameraName;
                CameraNameList.Clear();
                CameraList = new FilterInfoCollection(FilterCategory.VideoInputDevice);
                if (CameraNameList.Contains(temp))
                {
                    SelectedCameraName = temp;
                }
            });
            // Three remote slots start muted with uid 0. StartAgoraEngine reads their ViewPointer
            // handles, which become the keys of _remoteViewHandler.
            VedioViewModels = new List<VedioViewModel>();
            for (var i = 0; i < 3; i++)
            {
                VedioViewModels.Add(new VedioViewModel()
                {
                    IsMuteAudio = true,
                    IsMuteVedio = true,
                    Uid = 0
                });
            }

            LocalMuteAudioCommand = new RelayCommand(LocalMuteAudioAction);
            LocalMuteVedioCommand = new RelayCommand(LocalMuteVedioAction);
            StopCourseCommand = new RelayCommand(StopCourseAction);
            OpenVedioCommand = new RelayCommand(PlayVedio);
            // The backing field already starts false, so this assignment changes nothing and
            // starts nothing.
            IsOpenCamera = false;
            IsToolKitRoomOpen = true;
            IsChatRoomOpen = true;
        }

        public bool IsOpenSetting
        {
            get => _isOpenSetting;
            set
            {
                _isOpenSetting = value;
                RaisePropertyChanged(() => IsOpenSetting);
            }
        }

        public ICommand OpenSettingCommand { get; set; }
        public ICommand CloseSettingCommand { get; set; }


        public bool IsOpenCamera
        {
            get => _isOpenCamera;
            set
            {
                // Acts only on a real change. True tries to start the preview; false stops it and
                // tells the view to stop refreshing the camera image.
                if (_isOpenCamera != value)
                {
                    _isOpenCamera = value;
                    if (_isOpenCamera)
                    {
                        StartPreview();
                    }
                    else
                    {
                        StopPreView();
                        Messenger.Default.Send(new MessengerTransmissionModel(),
                            ConfigurationHelper.TokenStopCameraRefreshView);
                    }

                    RaisePropertyChanged(() => IsOpenCamera);
                }
            }
        }

        /// <summary>
        /// Appends names to CameraNameList without clearing it. A caller that replaces the list
        /// must clear the names first, as RefreshCameraListCommand does.
        /// </summary>
        public FilterInfoCollection CameraList
        {
            get => _cameraList;
            set
            {
                _cameraList = value;
                if (_cameraList != null && _cameraList.Count > 0)
                {
                    for (int i = 0; i < _cameraList.Count; i++)
                    {
                        CameraNameList.Add(_cameraList[i].Name);
                    }
                }
            }
        }

        public ObservableCollection<string> CameraNameList { get; set; }

        public string SelectedCameraName
        {
            get => _selectedCameraName;
            set
            {
                // Only a new name switches cameras. The name is matched case-insensitively to get
                // its moniker, any running preview is stopped, the old device is dropped, a new
                // one is created and previewed, and the choice is saved to the configuration.
                if (value != _selectedCameraName)
                {
                    var monikerStr = string.Empty;
                    for (int i = 0; i < CameraList.Count; i++)
                    {
                        if (value.Equals(CameraList[i].Name, StringComparison.OrdinalIgnoreCase))
                        {
                            monikerStr = CameraList[i].MonikerString;
                            break;
                        }
                    }

                    // An unknown name still becomes the selected name below, but the current
                    // device and the configuration stay unchanged.
                    if (!string.IsNullOrEmpty(monikerStr))
                    {
                        if (_isStart)
                        {
                            StopPreView();
                        }

                        Clear();
                        _cam = new VideoCaptureDevice(monikerStr);
                        StartPreview();
                        ConfigurationFileOperate.ModifyConfiguration(m =>
                        {
                            m.UseScreenCaptureCameraName = value;
                        });
                    }
                }

                _selectedCameraName = value;
                RaisePropertyChanged(() => SelectedCameraName);
            }
        }

        public ICommand RefreshCameraListCommand { get; set; }

        /// <summary>
        /// Registers the sink that receives camera frames. It must be called before StartPreview or
        /// IsOpenCamera can start anything.
        /// </summary>
        public void CamOnNewFrame(Action<object, NewFrameEventArgs> action)
        {
            _actionToFrame = action;
            _isSetNewFrmae = true;
        }

        private void CamOnNewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            _actionToFrame?.Invoke(sender, eventArgs);
        }

        public void StartPreview()
        {
            // Starts only when a sink is registered, a device was found at construction, and the
            // camera is not already running. The handler is subscribed before Start so frames from
            // the start are forwarded.
            if (_isSetNewFrmae && _isHasCamare && !_isStart && !_cam.IsRunning)
            {
                _cam.NewFrame += CamOnNewFrame;
                _cam.Start();
                _isStart = true;
            }
        }

        public void StopPreView()
        {
            // Unsubscribes before signalling the stop so later frames are not forwarded.
            // SignalToStop asks AForge to stop without waiting for its capture thread.
            if (_isStart)
            {
                _cam.NewFrame -= CamOnNewFrame;
                _cam.SignalToStop();
                _isStart = false;
            }
        }

        public void Clear()
        {
            // Drops the device only when no preview is running, which is why a camera switch stops
            // the preview first.
            if (!_isStart)
            {
                _cam = null;
            }
        }

        #region 加入虚拟教室

        /// <summary>
        /// Entry point after construction. It gathers the three slot window handles, sets up the
        /// engine with them, joins, then awaits the setup of the lesson clock.
        /// </summary>
        public async Task StartAgoraEngine()
        {
            var liveRoom = _dynamicKeyModel.LiveMode;
            var remoteViewHandlerList = new List<IntPtr>(VedioViewModels.Count);
            foreach (var vedioViewModel in VedioViewModels)
            {
                remoteViewHandlerList.Add(vedioViewModel.ViewPointer);
            }

            InitAgoraEngine(remoteViewHandlerList.ToArray());
            AgoraJoinChannel();
            // Completes once the countdowns are started; the lesson then proceeds through
            // CountDown events.
            await EnterVirtualRoomStartCountDown();
        }

        #endregion

        #region 下课

        public ICommand StopCourseCommand { get; set; }

        /// <summary>
        /// Asks for confirmation instead of stopping at once. The text depends on _isCourseEnd, and
        /// only the popup's confirm action closes it and awaits StopCourse.
        /// </summary>
        private void StopCourseAction()
        {
            var message = "确定关闭直播？";
            if (!_isCourseEnd)
            {
                message = "下课时间未到，确定关闭直播？";
            }

            var infoPopupViewModel = new InformationPopupViewModel()
            {
                InfomationText = message,
                IsOpen = true
            };
            infoPopupViewModel.SetCommiteAction(async () =>
            {
                infoPopupViewModel.IsOpen = false;
                await StopCourse();
            });
            Messenger.Default.Send(
                new MessengerTransmissionModel() {TransmissionData = infoPopupViewModel},
                ConfigurationHelper.TokenLiveInfoPopup);
        }

        /// <summary>
        /// The order matters. The flag is set first so a later StopCourseAction uses the ended
        /// wording, the closing overlay is shown, the end is reported to the server before the
        /// session is left, and the room is closed last.
        /// </summary>
        private async Task StopCourse()
        {
            if (_isCourseEnd)
            {
                return;
            }

            _isCourseEnd = true;
            OnConnectionInterruptedNotify("正在关闭虚拟教室...");
            await EndClassNotifyServer();
            AgoraStopScreenCapture();
            AgoraLeaveChannel();
            OnCloseLiveRoom();
        }

        private async Task EndClassNotifyServer()
        {
            // No result handler is passed, so nothing here inspects the report's outcome.
            await CommandWrapper.Wrapper<object>(
                async () => await _agroaService.TaskClassEnd(_takeClassLogId, EngineProvider.TakeClassType));
        }

        #endregion 

        #region 初始化房间

        private void InitAgoraEngine(params IntPtr[] remoteViewHander)
        {
            // Callbacks are attached before any other engine call, so events raised by the setup
            // that follows are handled here.
            SetAgoraCallBack();
            EngineProvider.AgoraEngine.SetChannelProfile(_channelProfileType); //一对一视频直播（声网默认选项）
            EngineProvider.AgoraEngine.EnableVideo();
            EngineProvider.AgoraEngine.SetVideoProfile(_resolution, false);
            EngineProvider.AgoraEngine.SetClientRole(_clientRoleType);
            AgoraStartScreenCapture(_screenPtr);
            // Registers each slot handle as free (uid 0) after screen capture starts; audio
            // devices are read last.
            InitRemoteViewHander(remoteViewHander);
            InitAudioInfo();
        }

        private void InitRemoteViewHander(params IntPtr[] remoteViewHander)
        {
            if (remoteViewHander != null)
            {
                foreach (var intPtr in remoteViewHander)
                {
                    // TryAdd keeps the first entry for a handle, so a repeated handle is
                    // registered only once.
                    _remoteViewHandler.TryAdd(intPtr, _defaultUserId);
                }
            }
        }

        private void SetAgoraCallBack()
        {
            // Handlers are only added, and nothing in this class removes them. Calling this twice
            // on the same event handler object would therefore run each callback twice.
            var agroaEventHandler = EngineProvider.AgoraEngine.AgroaEventHandler;

            agroaEventHandler.ApiCallExecutedEventInstance += ApiCallExecutedEventInstance;
            agroaEventHandler.FirstRemoteVideoDecodedInstance += FirstRemoteVideoDecodedInstance;
            agroaEventHandler.UserJoinedInstance += UserJoinedInstance;
            agroaEventHandler.UserOfflineInstance += UserOfflineInstance;
            agroaEventHandler.JoinChannelSuccessInstance += JoinChannelSuccessInstance;
            agroaEventHandler.ErrorEventInstance += ErrorEventInstance;
            agroaEventHandler.ConnectionInterruptedEventInstance += ConnectionInterruptedEventInstance;
            agroaEventHandler.ConnectionLostEventInstance += ConnectionLostEventInstance;
            agroaEventHandler.RejoinChannelSuccessEventInstance += RejoinChannelSuccessEventInstance;
        }

        private void ApiCallExecutedEventInstance(string apiName, int errcode)
        {
            var requiredApiName = "che.video.start_screen_capture";
            if (apiName.Equals(requiredApiName))
            {
            }
        }

        /// <summary>
        /// Binds the uid to a view first, then resolves a display name from the
        /// EngineProvider.UserInfo cache or from the service, and shows a joined tooltip on the UI
        /// thread.
        /// </summary>
        private async void FirstRemoteVideoDecodedInstance(uint uid, int width, int height, int elapsed)
        {
            if (_channelProfileType == CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_LIVE_BROADCASTING)
            {
                return;
            }

            FirstRemoteVideoDecode(uid);
            AgoraUserInfoModel userInfoModel = null;
            if (EngineProvider.UserInfo.ContainsKey(uid))
            {
                userInfoModel = EngineProvider.UserInfo[uid];
            }
            else
            {
                userInfoModel = await GetUserInfoByUid(uid.ToString());
                // The lookup result is cached even when it is null. A failed lookup is therefore
                // not retried for that uid, and its tooltips show the numeric uid.
                EngineProvider.UserInfo.TryAdd(uid, userInfoModel);
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                Messenger.Default.Send(new MessengerTransmissionModel()
                {
                    ShowMessage = userInfoModel != null
                        ? $"用户 {userInfoModel.UserName} 加入房间。"
                        : $"用户 {uid} 加入房间。"
                }, ConfigurationHelper.TokenLiveWaterMarkTooltip);
            });
        }

        /// <summary>
        /// If a handle is already bound to the uid, that view is only shown again. Otherwise a
        /// handle still holding 0 gets the remote video and is updated to the uid. Example: with
        /// all three handles at 0, uid 7 takes one of them, which then maps to 7; a second decode
        /// for 7 finds it and only re-sends the show message.
        /// </summary>
        private void FirstRemoteVideoDecode(uint uid)
        {
            var blankViewHander = _remoteViewHandler.FirstOrDefault(s => s.Value == _defaultUserId);
            var videoing = _remoteViewHandler.FirstOrDefault(s => s.Value == uid);
            if (videoing.Value == uid)
            {
                OnUserJoinedNotify(videoing.Key, uid);
                return;
            }

            if (blankViewHander.Value != _defaultUserId ||
                !_remoteViewHandler.TryGetValue(blankViewHander.Key, out var blankUid) ||
                blankUid != _defaultUserId)
            {
                return;
            }

            EngineProvider.AgoraEngine.SetupRemoteVideo(blankViewHander.Key, _remoteRenderModel, uid);
            // TryUpdate writes only if the handle still holds 0, so a concurrent bind of the same
            // handle is not overwritten.
            _remoteViewHandler.TryUpdate(blankViewHander.Key, uid, _defaultUserId);
            foreach (var view in VedioViewModels.Where(s => s.ViewPointer == blankViewHander.Key)) view.Uid = uid;
            OnUserJoinedNotify(blankViewHander.Key, uid);
        }

        /// <summary>
        /// Returns null when the service reports failure, after sending the failure reason to the
        /// exception-handler token.
        /// </summary>
        private async Task<AgoraUserInfoModel> GetUserInfoByUid(string uid)
        {
            AgoraUserInfoModel userInfoModel = null;
            await CommandWrapper.Wrapper(async () => await _agroaService.GetStudentAgoraInfoUserInfo(uid),
                model =>
                {
                    if (!model.Success)
                    {
                        Messenger.Default.Send(model.Reason,
                            ConfigurationHelper.TokenExceptionHandler);
                    }
                    else
                    {
                        userInfoModel = model.Result;
                    }
                });
            return userInfoModel;
        }

        private void UserJoinedInstance(uint uid, int elapsed)
        {
        }

        /// <summary>
        /// Only users bound to a view are announced. The handle keeps its uid, so the same user
        /// decoding again reuses that view.
        /// </summary>
        private void UserOfflineInstance(uint uid, USER_OFFLINE_REASON_TYPE reason)
        {
            var videoing = _remoteViewHandler.FirstOrDefault(s => s.Value == uid);
            if (videoing.Value == uid)
            {
                OnUserLeavedNotify(videoing.Key, uid.ToString());
            }
        }

        private void JoinChannelSuccessInstance(string channel, uint uid, int elapsed)
        {
        }

        private void ErrorEventInstance(int err, string msg)
        {
        }

        private void ConnectionInterruptedEventInstance()
        {
            OnConnectionInterruptedNotify();
        }

        private void ConnectionLostEventInstance()
        {
            OnConnectionLostNotify();
        }

        private void RejoinChannelSuccessEventInstance(string channel, uint uid, int elapsed)
        {
            OnRejoinChannelSuccessNotify();
        }

        private void AgoraJoinChannel()
        {
            EngineProvider.AgoraEngine.JoinChannel(null, _dynamicKeyModel.ChannlName, null, 0);
        }

        private void AgoraLeaveChannel()
        {
            EngineProvider.AgoraEngine.LeaveChannel();
        }

        /// <summary>
        /// The _isStartScreenCapture guard means repeated calls start capture only once.
        /// </summary>
        public void AgoraStartScreenCapture(IntPtr windowPtr)
        {
            if (!_isStartScreenCapture)
            {
                EngineProvider.AgoraEngine.StartScreenCapture(User32.GetDesktopWindow());
                _isStartScreenCapture = true;
            }
        }

        private void AgoraStopScreenCapture()
        {
            if (_isStartScreenCapture)
            {
                EngineProvider.AgoraEngine.StopScreenCapture();
                _isStartScreenCapture = false;
            }
        }

        /// <summary>
        /// Full teardown: stops the local preview, leaves the session, then releases both engines
        /// held by EngineProvider.
        /// </summary>
        public void ReleaseEngine()
        {
            StopPreView();
            AgoraLeaveChannel();
            EngineProvider.ReleaseAgoraEngine();
            EngineProvider.ReleaseAgoraSignalEngine();
        }

        #endregion

        #region 操作视图

        /// <summary>
        /// Sends the handle and uid pair so the view can show that slot, dispatched on the UI
        /// thread.
        /// </summary>
        private void OnUserJoinedNotify(IntPtr viewHander, uint uid)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Messenger.Default.Send(
                    new MessengerTransmissionModel()
                    {
                        TransmissionData = new Tuple<IntPtr, uint>(viewHander, uid)
                    },
                    ConfigurationHelper.TokenShowVedioView);
            });
        }


        /// <summary>
        /// Hides the slot, then announces the leave by the cached user name, or by the uid text
        /// when the user is not cached. The uid string is converted back to uint for the cache
        /// lookup.
        /// </summary>
        private void OnUserLeavedNotify(IntPtr viewHander, string uid)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Messenger.Default.Send(
                    new MessengerTransmissionModel
                    {
                        TransmissionData = viewHander
                    }, ConfigurationHelper.TokenHideVedioView);
                var tipoMessage = uid;
                if (EngineProvider.UserInfo.ContainsKey(Convert.ToUInt32(uid)))
                {
                    tipoMessage = EngineProvider.UserInfo[Convert.ToUInt32(uid)]?.UserName ?? uid;
                }

                Messenger.Default.Send(new MessengerTransmissionModel()
                        {ShowMessage = $"用户 {tipoMessage} 离开房间。"},
                    ConfigurationHelper.TokenLiveWaterMarkTooltip);
            });
        }

        /// <summary>
        /// The default text is the reconnecting notice. StopCourse passes its own text to reuse the
        /// same overlay while closing.
        /// </summary>
        private void OnConnectionInterruptedNotify(string message = "网络链接中断，重新链接中...")
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Messenger.Default.Send(
                    new MessengerTransmissionModel
                    {
                        ShowMessage = message
                    }, ConfigurationHelper.TokenLiveConnectionInterrupted);
            });
        }

        private void OnConnectionLostNotify()
        {
        }

        private void OnRejoinChannelSuccessNotify()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Messenger.Default.Send(new MessengerTransmissionModel(),
                    ConfigurationHelper.TokenRejoinChannelSuccess);
            });
        }

        private void OnCloseLiveRoom()
        {
            Messenger.Default.Send(new MessengerTransmissionModel(),
                ConfigurationHelper.TokenCloseLiveRoom);
        }

        #endregion

        #region 本地静音

        public List<VedioViewModel> VedioViewModels { get; set; }

        public bool IsLocalMuteAudio
        {
            get => _isLocalMuteAudio;
            set
            {
                _isLocalMuteAudio = value;
                RaisePropertyChanged(() => IsLocalMuteAudio);
            }
        }

        public bool IsLocalMuteVedio
        {
            get => _isLocalMuteVedio;
            set
            {
                _isLocalMuteVedio = value;
                RaisePropertyChanged(() => IsLocalMuteVedio);
            }
        }

        public ICommand LocalMuteAudioCommand { get; set; }
        public ICommand LocalMuteVedioCommand { get; set; }

        /// <summary>
        /// Passes the current IsLocalMuteAudio value and does not change it, so the bound flag must
        /// already hold the wanted state when the command runs.
        /// </summary>
        private void LocalMuteAudioAction()
        {
            EngineProvider.AgoraEngine.MuteLocalAudioStream(IsLocalMuteAudio);
        }

        /// <summary>
        /// Same rule as the audio command: the current IsLocalMuteVedio value is sent unchanged.
        /// </summary>
        private void LocalMuteVedioAction()
        {
            EngineProvider.AgoraEngine.MuteLocalVideoStream(IsLocalMuteVedio);
        }

        /// <summary>
        /// Finds the slot for the uid, sends its current IsMuteAudio flag to the engine, then flips
        /// it. With the initial true, the first call sends true and leaves false, and the next call
        /// sends false. Does nothing when no slot has that uid.
        /// </summary>
        public void RemoteMuteAudioAction(uint uid)
        {
            var vedioViewMode = VedioViewModels.FirstOrDefault(s => s.Uid == uid);
            if (vedioViewMode != null)
            {
                EngineProvider.AgoraEngine.MuteRemoteAudioStream(uid, vedioViewMode.IsMuteAudio);
                vedioViewMode.IsMuteAudio = !vedioViewMode.IsMuteAudio;
            }
        }

        /// <summary>
        /// Same send-then-flip rule as RemoteMuteAudioAction, applied to IsMuteVedio.
        /// </summary>
        public void RemoteMuteVedioAction(uint uid)
        {
            var vedioViewMode = VedioViewModels.FirstOrDefault(s => s.Uid == uid);
            if (vedioViewMode != null)
            {
                EngineProvider.AgoraEngine.MuteRemoteVideoStream(uid, vedioViewMode.IsMuteVedio);
                vedioViewMode.IsMuteVedio = !vedioViewMode.IsMuteVedio;
            }
        }

        #endregion

        #region  视图操作

        public bool IsToolKitRoomOpen
        {
            get => _isToolKitRoomOpen;
            set
            {
                _isToolKitRoomOpen = value;
                RaisePropertyChanged(() => IsToolKitRoomOpen);
            }
        }

        public bool IsChatRoomOpen
        {
            get => _isChatRoomOpen;
            set
            {
                _isChatRoomOpen = value;
                RaisePropertyChanged(() => IsChatRoomOpen);
            }
        }

        #endregion //视图操作

        #region 语音设置

        public Dictionary<string, string> PlaybackDeviceDic
        {
            get => _playbackDeviceDic;
            set
            {
                _playbackDeviceDic = value;
                RaisePropertyChanged(() => PlaybackDeviceDic);
            }
        }

        public string PalyBackDevicesSelectedName
        {
            get => _playBackDeviceSelectedName;
            set
            {
                // The first assignment, made while nothing is stored yet, only records the name.
                // Later different names are also applied to the engine, which is why InitAudioInfo
                // calls SetPlaybackDevice itself when it picks a fallback.
                if (_playBackDeviceSelectedName == null)
                {
                    _playBackDeviceSelectedName = value;
                    RaisePropertyChanged(() => PalyBackDevicesSelectedName);
                }
                else if (!_playBackDeviceSelectedName.Equals(value))
                {
                    _playBackDeviceSelectedName = value;
                    EngineProvider.AgoraEngine.SetPlaybackDevice(_playBackDeviceSelectedName);
                    RaisePropertyChanged(() => PalyBackDevicesSelectedName);
                }
            }
        }

        public int CurrentPlaybackVolumn
        {
            get => _currentPlaybackVolumn;
            set
            {
                // Only a changed value reaches the engine. An unchanged value does nothing, not
                // even raise a notification.
                if (_currentPlaybackVolumn != value)
                {
                    _currentPlaybackVolumn = value;
                    EngineProvider.AgoraEngine.SetPlaybackDeviceVolume(_currentPlaybackVolumn);
                    RaisePropertyChanged(() => CurrentPlaybackVolumn);
                }
            }
        }

        public Dictionary<string, string> RecordingDeviceDic
        {
            get => _recordingDeviceDic;
            set
            {
                _recordingDeviceDic = value;
                RaisePropertyChanged(() => RecordingDeviceDic);
            }
        }

        public string RecordingDevicesSelectedName
        {
            get => _recordingDeviceSelectedName;
            set
            {
                // Same first-assignment rule as the playback name: the initial value is only
                // stored, and later changes call SetRecordingDevice.
                if (_recordingDeviceSelectedName == null)
                {
                    _recordingDeviceSelectedName = value;
                    RaisePropertyChanged(() => RecordingDevicesSelectedName);
                }
                else if (!_recordingDeviceSelectedName.Equals(value))
                {
                    _recordingDeviceSelectedName = value;
                    EngineProvider.AgoraEngine.SetRecordingDevice(_recordingDeviceSelectedName);
                    RaisePropertyChanged(() => RecordingDevicesSelectedName);
                }
            }
        }

        public int CurrentRecordingkVolumn
        {
            get => _currentRecordingVolumn;
            set
            {
                if (_currentRecordingVolumn != value)
                {
                    _currentRecordingVolumn = value;
                    EngineProvider.AgoraEngine.SetRecordingVolume(_currentRecordingVolumn);
                    RaisePropertyChanged(() => CurrentRecordingkVolumn);
                }
            }
        }

        /// <summary>
        /// Runs during engine setup. For each device kind it keeps the engine's current device if
        /// that is among the listed keys; otherwise it selects and applies the first key, then
        /// reads the volume. A null or empty list leaves that kind's selection and volume
        /// untouched.
        /// </summary>
        private void InitAudioInfo()
        {
            PlaybackDeviceDic = EngineProvider.AgoraEngine.GetPlaybackDevice();
            if (PlaybackDeviceDic != null && PlaybackDeviceDic.Count > 0)
            {
                var selectedName = EngineProvider.AgoraEngine.GetCurrentPlayBackDevice();
                if (string.IsNullOrEmpty(selectedName) || !PlaybackDeviceDic.ContainsKey(selectedName))
                {
                    PalyBackDevicesSelectedName = PlaybackDeviceDic.FirstOrDefault().Key;
                    EngineProvider.AgoraEngine.SetPlaybackDevice(PlaybackDeviceDic.FirstOrDefault().Key);
                }
                else
                {
                    PalyBackDevicesSelectedName = selectedName;
                }

                CurrentPlaybackVolumn = EngineProvider.AgoraEngine.GetPlayBackDeviceVolumn();
                // A negative reading is replaced by 50, which is also pushed to the engine
                // explicitly.
                if (CurrentPlaybackVolumn < 0)
                {
                    CurrentPlaybackVolumn = 50;
                    EngineProvider.AgoraEngine.SetPlaybackDeviceVolume(CurrentPlaybackVolumn);
                }
            }

            RecordingDeviceDic = EngineProvider.AgoraEngine.GetRecordingDevice();
            if (RecordingDeviceDic != null && RecordingDeviceDic.Count > 0)
            {
                var selectedName = EngineProvider.AgoraEngine.GetCurrentRecordingDevice();
                if (string.IsNullOrEmpty(selectedName) || !RecordingDeviceDic.ContainsKey(selectedName))
                {
                    RecordingDevicesSelectedName = RecordingDeviceDic.FirstOrDefault().Key;
                    EngineProvider.AgoraEngine.SetRecordingDevice(RecordingDeviceDic.FirstOrDefault().Key);
                }
                else
                {
                    RecordingDevicesSelectedName = selectedName;
                }

                CurrentRecordingkVolumn = EngineProvider.AgoraEngine.GetRecordingDeviceVolumn();
                if (CurrentRecordingkVolumn < 0)
                {
                    CurrentRecordingkVolumn = 50;
                    EngineProvider.AgoraEngine.SetRecordingVolume(CurrentRecordingkVolumn);
                }
            }
        }

        #endregion //语音设置

        #region 下课时间设置

        /// <summary>
        /// Uses UTC shifted by DiffSeconds as the current time. Example: a start 90 s ahead gives a
        /// 90 s countdown that then calls StartClass(0); a start 120 s in the past calls
        /// StartClass(120) at once.
        /// </summary>
        private async Task EnterVirtualRoomStartCountDown()
        {
            var nowTime = DateTime.UtcNow.AddSeconds(_dynamicKeyModel.DiffSeconds);
            if (nowTime >= _dynamicKeyModel.StartTime)
            {
                var lateStartClassSeconds = Convert.ToInt32((nowTime - _dynamicKeyModel.StartTime).TotalSeconds);
                await StartClass(lateStartClassSeconds);
            }
            else
            {
                var seconds = Convert.ToInt32((_dynamicKeyModel.StartTime - nowTime).TotalSeconds);
                var countDown = new CountDown(seconds);
                countDown.OnStop += async (sender, args) => { await StartClass(0); };
                countDown.Start();
            }
        }

        private async Task StartClass(int lateSeconds)
        {
            // Runs only when the lateness is less than the lesson length. Example: ClassTotalTime
            // 40 gives 2400 s; 120 s late leaves a 2280 s countdown, while 2400 s or more late
            // starts no lesson countdown and no automatic end.
            if (_dynamicKeyModel.ClassTotalTime * 60 > lateSeconds)
            {
                await Task.Delay(0);
                var courseTotalSeconds = (_dynamicKeyModel.ClassTotalTime) * 60 - lateSeconds;
                var count = new CountDown(courseTotalSeconds);

                var classTotalTime = _dynamicKeyModel.WaitMaxMinute;

                // The tick handler is attached when either RestTime or WaitMaxMinute is positive,
                // but it prompts for breaks only when RestTime is positive.
                if (_dynamicKeyModel.RestTime > 0 ||
                    classTotalTime > 0)
                {
                    var index = 0;
                    count.OnSecodChanged += (sender, args) =>
                    {
                        if (_dynamicKeyModel.RestTime > 0)
                        {
                            // Break n, counting from 0, falls at (PreClassTime·(n+1) +
                            // RestTime·n)·60 seconds, compared with courseTotalSeconds minus
                            // count.CurrentSecond. Example: PreClassTime 20 and RestTime 5 give
                            // 1200 s, then 2700 s. There is no prompt when that moment equals the
                            // whole countdown, and index advances only after a prompt.
                            var restTimeMinute = (_dynamicKeyModel.PreClassTime * (index + 1)
                                                  + _dynamicKeyModel.RestTime * index) *
                                                 60;
                            var changedTime = courseTotalSeconds - count.CurrentSecond;
                            if (changedTime == restTimeMinute && courseTotalSeconds != restTimeMinute)
                            {
                                NotifyTeacherRest(index);
                                index++;
                            }
                        }
                    };
                }

                // When the lesson countdown stops, unless the class was already closed, either the
                // extra end countdown runs or the class closes at once.
                count.OnStop += async (sender, args) =>
                {
                    if (!_isCourseEnd)
                    {
                        await SetCountDownPopup();
                    }
                };
                count.Start();
            }
        }

        private async Task SetCountDownPopup()
        {
            // Example: DelayMinute 5 gives a 300 s popup countdown; 0 or less calls StopCourse
            // right away.
            if (_dynamicKeyModel.DelayMinute > 0)
            {
                var delaySeconds = _dynamicKeyModel.DelayMinute * 60;
                CourseToEndCountDown(delaySeconds);
            }
            else
            {
                await StopCourse();
            }
        }

        /// <summary>
        /// Shows an mm:ss popup and keeps its own minute and second counters in step with a
        /// CountDown of the same length; StopCourse runs when that countdown stops. Over 60 minutes
        /// it returns before showing anything or starting a countdown.
        /// </summary>
        private void CourseToEndCountDown(int remainingSeconds)
        {
            var countDownViewModel = new CountDownPopupViewModel();
            var minute = remainingSeconds / 60;
            if (minute > 60)
            {
                return;
            }

            // Example: 300 s gives minute 5 and seconds 0, shown as 05 and 00.
            var seconds = remainingSeconds % 60;
            countDownViewModel.Minute = minute >= 10 ? minute.ToString() : $"0{minute}";
            countDownViewModel.Secods = seconds >= 10 ? seconds.ToString() : $"0{seconds}";
            countDownViewModel.IsOpen = true;
            Messenger.Default.Send(new MessengerTransmissionModel {TransmissionData = countDownViewModel},
                ConfigurationHelper.TokenShowCountDownPopup);
            var countDown = new CountDown(remainingSeconds);
            var min = minute;
            bool isStartCountDownPanelAnimation = false;
            countDown.OnSecodChanged += (sender, args) =>
            {
                // Each tick decrements seconds; on going below 0 with minutes left it rolls to 59
                // and lowers the minute text. Example from 05:00: the first tick shows 04:59, and
                // the next tick shows 04:58.
                if (--seconds < 0)
                {
                    if (min > 0)
                    {
                        seconds = 59;
                        countDownViewModel.Secods = "59";
                        min--;
                        countDownViewModel.Minute = min >= 10 ? min.ToString() : $"0{min}";
                    }
                }
                else
                {
                    countDownViewModel.Secods = seconds >= 10 ? seconds.ToString() : $"0{seconds}";
                    // The warning animation is requested once, when ten or fewer seconds remain in
                    // the last minute.
                    if (min == 0 && seconds <= 10 && !isStartCountDownPanelAnimation)
                    {
                        //开始动画
                        Messenger.Default.Send(new MessengerTransmissionModel(),
                            ConfigurationHelper.TokenStartWaringCountDownAnimation);
                        isStartCountDownPanelAnimation = true;
                    }
                }
            };
            countDown.OnStop += async (sender, args) => { await StopCourse(); };
            countDown.Start();
        }

        /// <summary>
        /// Shows an information popup whose confirm action only closes it.
        /// </summary>
        private void NotifyWithOutAction(string message)
        {
            var informationPopupViewModel = new InformationPopupViewModel()
            {
                InfomationText = message,
                IsOpen = true
            };
            informationPopupViewModel.SetCommiteAction(() => { informationPopupViewModel.IsOpen = false; });
            Messenger.Default.Send(
                new MessengerTransmissionModel() {TransmissionData = informationPopupViewModel},
                ConfigurationHelper.TokenLiveInfoPopup);
        }

        /// <summary>
        /// Break prompt for lesson part i+1; confirming closes it and plays the configured video.
        /// </summary>
        private void NotifyTeacherRest(int i)
        {
            var informationPopupViewModel = new InformationPopupViewModel()
            {
                InfomationText = $"第 {i + 1} 节结束，是否播放眼保健操？",
                IsOpen = true
            };
            informationPopupViewModel.SetCommiteAction(() =>
            {
                informationPopupViewModel.IsOpen = false;
                PlayVedio();
            });
            Messenger.Default.Send(
                new MessengerTransmissionModel() {TransmissionData = informationPopupViewModel},
                ConfigurationHelper.TokenLiveInfoPopup);
        }

        public ICommand OpenVedioCommand { get; set; }

        /// <summary>
        /// Takes the file path from configuration. When the path is empty or the file is missing it
        /// shows a not-found popup; otherwise it hands the file to Process.Start, which opens it
        /// with its associated program.
        /// </summary>
        private void PlayVedio()
        {
            var filePath = ConfigurationFileOperate.ConfigurationModel.VirtualRoomRestPlayVedioFilePath;
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                Messenger.Default.Send(
                    new MessengerTransmissionModel()
                    {
                        TransmissionData = new InformationPopupViewModel()
                        {
                            InfomationText = "播放文件不存在！",
                            IsOpen = true,
                        }
                    },
                    ConfigurationHelper.TokenLiveInfoPopup);
                return;
            }

            Process.Start(filePath);
        }

        #endregion
    }
}
