/*
 * Drives a live classroom view: the constructor creates a video engine, InitEngin configures it
 * and installs its callbacks, and two commands toggle channel membership and desktop screen
 * sharing. Remote users are placed in view handles supplied up front and held in two maps, one
 * used while sharing and one while not. In both maps a value of 0 marks a free pane and any other
 * value is the uid shown there. Engine callbacks log to ShowContent, fill or free panes, and send
 * Messenger tokens so other views can show or hide panes. Mute requests also arrive through
 * Messenger, and DisposeUnmanagedSource tears everything down.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using AgroaInvoke;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Input;
using System.Linq;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Infrastructure.DI;
using MiroVan.IServices.Live;
using MiroVan.Model.Live;

namespace MiroVan.ViewModel.LiveRoom
{
    public class LiveRoomViewModel : ViewModelBase
    {
        private string _showContent;

        /// <summary>
        /// Each engine callback appends one line to this text, so it grows as a running log for as
        /// long as the room is open.
        /// </summary>
        public string ShowContent
        {
            get => _showContent;
            set
            {
                _showContent = value;
                RaisePropertyChanged(() => ShowContent);
            }
        }

        private string _channel;

        public string Channel
        {
            get => _channel;
            set
            {
                _channel = value;
                RaisePropertyChanged(() => Channel);
            }
        }

        private string _buttonContent;

        public string ButtonContent
        {
            get => _buttonContent;
            set
            {
                _buttonContent = value;
                RaisePropertyChanged(() => ButtonContent);
            }
        }

        private bool _isEnableVedio;

        /// <summary>
        /// Only a real change reaches the engine, so assigning the same value twice does not call
        /// EnableVideo or DisableVideo again.
        /// </summary>
        public bool IsEnableVedio
        {
            get => _isEnableVedio;
            set
            {
                if (_isEnableVedio != value)
                {
                    _isEnableVedio = value;
                    RaisePropertyChanged(() => IsEnableVedio);
                    if (_isEnableVedio)
                    {
                        _agroaEngine.EnableVideo();
                    }
                    else
                    {
                        _agroaEngine.DisableVideo();
                    }
                }
            }
        }

        private bool _isStartPreview;

        public bool IsStartPreview
        {
            get => _isStartPreview;
            set
            {
                // As with IsEnableVedio, StartPreview or StopPreview runs only when the value
                // actually changes.
                if (value != IsStartPreview)
                {
                    _isStartPreview = value;
                    RaisePropertyChanged(() => IsStartPreview);
                    if (_isStartPreview)
                    {
                        _agroaEngine.StartPreview();
                    }
                    else
                    {
                        _agroaEngine.StopPreview();
                    }
                }
            }
        }

        private string _contentScreenCapture;

        public string ContentScreenCapture
        {
            get => _contentScreenCapture;
            set
            {
                _contentScreenCapture = value;
                RaisePropertyChanged(() => ContentScreenCapture);
            }
        }

        private bool _isEnableScreenCaptureButton;

        /// <summary>
        /// Recomputed from pane occupancy in StartScreenCaptureAction and in the remote-video
        /// callbacks, so the share button is enabled only when panes are free.
        /// </summary>
        public bool IsEnableScreenCaptureButton
        {
            get => _isEnableScreenCaptureButton;
            set
            {
                _isEnableScreenCaptureButton = value;
                RaisePropertyChanged(() => IsEnableScreenCaptureButton);
            }
        }

        /// <summary>
        /// InitEngin runs its setup only while this is false, and DisposeUnmanagedSource sets it
        /// back to false.
        /// </summary>
        private bool _isInitiazed;


        /// <summary>
        /// True between a start and a stop of screen sharing; it decides which pane map the decode
        /// and offline callbacks fill and free.
        /// </summary>
        private bool _isOpenScreenCapture;
        private readonly AgoraEngine _agroaEngine;
        private bool _isJoinChannel;
        public ReadyForClassModel DynamicKeyModel { get; set; }
        private CLIENT_ROLE_TYPE _clientRoleType;
        /// <summary>
        /// Camera-mode panes: each key is a native view handle passed to InitEngin, and each value
        /// is the uid rendered there, or 0 when the pane is free. TryUpdate changes a pane only if
        /// it still holds the expected value.
        /// </summary>
        private readonly ConcurrentDictionary<IntPtr, uint> _remoteViewHandler = new ConcurrentDictionary<IntPtr, uint>();

        /// <summary>
        /// Screen-share panes, filled from the constructor's handle list and following the same
        /// rule that 0 means free.
        /// </summary>
        private readonly ConcurrentDictionary<IntPtr, uint> _screenShareRemoteViewHandler =
            new ConcurrentDictionary<IntPtr, uint>();

        private readonly Window _cameraWindow;
        private readonly Window _toolKitWindow;
        /// <summary>
        /// Shown, hidden and closed without a null check, so SetChatRoomWindow must run before
        /// sharing starts or the room is disposed.
        /// </summary>
        private Window _chatRoom;
        private ILiveService _agroaService;
        public ICommand JoinChannelCommand { get; set; }
        public ICommand StartScreenCaptureCommand { get; set; }

        private readonly string _appId = ConfigurationHelper.AgoraAppId;
        private readonly VIDEO_PROFILE_TYPE _resolution = VIDEO_PROFILE_TYPE.VIDEO_PROFILE_480P;
        private readonly RenderMode _renderMode = RenderMode.Fit;
        private uint _currentUserId = 111;


        /// <summary>
        /// Creates the engine, the commands, the labels and the share-pane map. Any failure is
        /// rethrown as a new Exception whose message carries a prefix before the original message.
        /// A null handle list leaves the share map empty, which makes the decode callback throw
        /// while sharing.
        /// </summary>
        public LiveRoomViewModel(Window toolKitWindow, Window cameraWindow, params IntPtr[] handlerArr)
        {
            _cameraWindow = cameraWindow;
            _toolKitWindow = toolKitWindow;
            _agroaService = IocManager.Current.ResolveOptional<ILiveService>();
            try
            {
                _agroaEngine = new AgoraEngine(_appId);
                JoinChannelCommand = new RelayCommand(JoinChannelAction);
                StartScreenCaptureCommand = new RelayCommand(StartScreenCaptureAction);
                // The labels start in the not-joined, not-sharing state, and each toggle in
                // JoinChannelAction or StartScreenCaptureAction swaps them.
                ButtonContent = @"加入频道";
                ContentScreenCapture = @"开启屏幕共享";
                IsEnableScreenCaptureButton = true;
                if (handlerArr != null)
                {
                    foreach (var s in handlerArr)
                    {
                        _screenShareRemoteViewHandler.TryAdd(s, 0);
                    }
                }
                RegisterMessenger();
            }
            catch (Exception ex)
            {
                throw new Exception($@"初始化语句：{ex.Message}");
            }
        }

        /// <summary>
        /// 开启屏幕共享
        /// </summary>
        private void StartScreenCaptureAction()
        {
            // Starting only flips the flag and the label here. The helper windows appear later,
            // when the engine reports the screen-capture start through
            // ApiCallExecutedEventInstance.
            if (!_isOpenScreenCapture)
            {
                // The desktop window handle is passed, so capture covers the whole screen.
                var hwnd1 = User32.GetDesktopWindow();
                // StartScreenCapture需要的参数
                _agroaEngine.StartScreenCapture(hwnd1);
                _isOpenScreenCapture = !_isOpenScreenCapture;
                ContentScreenCapture = @"关闭屏幕共享";
                // Stays enabled only if no pane in either map holds a uid; for example, one camera
                // pane still showing uid 42 disables the button.
                IsEnableScreenCaptureButton = _screenShareRemoteViewHandler.All(s => s.Value == 0) &&
                                              _remoteViewHandler.All(s => s.Value == 0);
            }
            else
            {
                // The flag must already be false when OnStopScreenCaptrue runs, because
                // OnCloseScreenShare detaches share panes only while sharing is off.
                _isOpenScreenCapture = !_isOpenScreenCapture;
                OnStopScreenCaptrue();
                _agroaEngine.StopScreenCapture();
                ContentScreenCapture = @"开启屏幕共享";
                IsEnableScreenCaptureButton = _screenShareRemoteViewHandler.All(s => s.Value == 0) &&
                                              _remoteViewHandler.All(s => s.Value == 0);
            }
        }

        /// <summary>
        /// 设置聊天室窗口对象
        /// </summary>
        /// <param name="chatRoom"></param>
        public void SetChatRoomWindow(Window chatRoom)
        {
            _chatRoom = chatRoom;
        }

        /// <summary>
        /// The order matters: leave the channel, then stop video and preview while the engine still
        /// exists, then dispose the engine. After that it unregisters the Messenger handlers and
        /// closes the helper windows on the UI thread. It calls the engine directly rather than
        /// through the property setters, so IsEnableVedio and IsStartPreview keep their values.
        /// </summary>
        public void DisposeUnmanagedSource()
        {
            if (_isJoinChannel)
            {
                _agroaEngine.LeaveChannel();
            }

            if (IsEnableVedio)
            {
                _agroaEngine.DisableVideo();
            }

            if (IsStartPreview)
            {
                _agroaEngine.StopPreview();
            }
            _agroaEngine.Dispose();
            _isInitiazed = false;
            UnRegisterMessenger();
            OnEndScreenCapture();
        }

        /// <summary>
        /// Throws if the constructor produced no engine. While _isInitiazed is false it gets the
        /// lesson's data (EngineProvider.ReadyToOpenClass), keeps the user id, initializes the
        /// engine and applies a preset video profile followed by a custom one. It then
        /// registers the camera panes as free and installs the callbacks, which are set up nowhere
        /// else.
        /// </summary>
        public async Task InitEngin(IntPtr view, uint currentUserId, params IntPtr[] removeteView)
        {
            if (_agroaEngine == null)
            {
                throw new Exception(@"AgroaEngine 初始化失败！");
            }

            if (!_isInitiazed)
            {
                //获取动态Key与appSring
                await GetDynamicKeyModel();
                _currentUserId = currentUserId;
                _agroaEngine.Initialize();
                _agroaEngine.SetVideoProfile(_resolution, false);
                _agroaEngine.SetVideoProfileEx(1920, 1080, 15, 900);
                if (removeteView != null)
                {
                    foreach (var s in removeteView)
                    {
                        // TryAdd skips a handle that is already present, so passing the same
                        // handle twice still gives a single pane.
                        _remoteViewHandler.TryAdd(s, 0);
                    }
                }

                SerCallBackEvent();
                _isInitiazed = true;
            }
        }

        private void SerCallBackEvent()
        {
            // Every API call the engine reports is logged. The screen-capture start notification
            // triggers showing the helper windows and detaching the camera panes.
            _agroaEngine.AgroaEventHandler.ApiCallExecutedEventInstance = (name, errcode) =>
            {
                ShowContent += $"调用接口为：{name},  错误码为：{errcode} \n";
                if (name.Equals("che.video.start_screen_capture"))
                {
                    OnOpenScreenCaptrue();
                }
            };


            //设置第一次远程解码回调函数
            _agroaEngine.AgroaEventHandler.FirstRemoteVideoDecodedInstance = (uid, width, height, elapsed) =>
            {
                ShowContent += $"第一次远程解码成功，用户Id{uid}, widht:{width}, height:{height}, elapsed{elapsed} \n";
                // The current mode picks the map that receives the new uid: camera panes when not
                // sharing, share panes when sharing.
                if (!_isOpenScreenCapture)
                {
                    if (_remoteViewHandler.Count > 0)
                    {
                        var state = false;
                        // Binds the uid to the first free pane in enumeration order, then frees
                        // any share pane still holding that uid, so one user is not held in both
                        // maps. Example: camera A=0 and share S=42; decoding uid 42 binds A to 42
                        // and resets S to 0. With every share pane now free, the share button is
                        // enabled.
                        foreach (var item in _remoteViewHandler)
                        {
                            if (item.Value == 0)
                            {
                                _agroaEngine.SetupRemoteVideo(item.Key, RenderMode.Adaptive, uid);
                                _remoteViewHandler.TryUpdate(item.Key, uid, 0);
                                if (_screenShareRemoteViewHandler.Count(s => s.Value == uid) > 0)
                                {
                                    var pair = _screenShareRemoteViewHandler.FirstOrDefault(s => s.Value == uid);
                                    _screenShareRemoteViewHandler.TryUpdate(pair.Key, 0, uid);
                                }
                                state = true;
                                if (_screenShareRemoteViewHandler.All(s => s.Value == 0))
                                {
                                    IsEnableScreenCaptureButton = true;
                                }
                                break;
                            }
                        }

                        // If every pane is occupied, the callback throws instead of leaving the
                        // user without a view.
                        if (!state)
                        {
                            throw new Exception("无法设置远程用户视图，无视图可用");
                        }
                    }
                    else
                    {
                        throw new Exception("未指定远程视图，用户加入后无法进行视图展示");
                    }
                }
                else
                {
                    if (_screenShareRemoteViewHandler.Count > 0)
                    {
                        var state = false;
                        // Same steps as the camera branch with the maps swapped: a free share pane
                        // takes the uid, and the camera pane holding it, if any, is freed.
                        foreach (var item in _screenShareRemoteViewHandler)
                        {
                            if (item.Value == 0)
                            {
                                _agroaEngine.SetupRemoteVideo(item.Key, RenderMode.Adaptive, uid);
                                _screenShareRemoteViewHandler.TryUpdate(item.Key, uid, 0);
                                if (_remoteViewHandler.Count(s => s.Value == uid) > 0)
                                {
                                    var pair = _remoteViewHandler.FirstOrDefault(s => s.Value == uid);
                                    _remoteViewHandler.TryUpdate(pair.Key, 0, uid);
                                }
                                // Sends the pane handle and uid on the UI thread so a listener can
                                // show that share pane.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    Messenger.Default.Send(new MessengerTransmissionModel
                                    {
                                        TransmissionData = new Tuple<IntPtr, uint>(item.Key, uid)
                                    }, ConfigurationHelper.TokenShowVedioView);
                                });
                                if (_remoteViewHandler.All(s => s.Value == 0))
                                {
                                    IsEnableScreenCaptureButton = true;
                                }
                                state = true;
                                break;
                            }
                        }

                        if (!state)
                        {
                            throw new Exception("无法设置远程用户视图，无视图可用");
                        }
                    }
                    else
                    {
                        throw new Exception("未指定远程视图，用户加入后无法进行视图展示");
                    }
                }
            };


            // 设置用户加入的回调函数
            _agroaEngine.AgroaEventHandler.UserJoinedInstance = (uid, elapsed) =>
            {
                ShowContent += $"用户加入频道，用户Id{uid},  elapsed{elapsed} \n";
            };

            // 设置用户离开的回调函数
            _agroaEngine.AgroaEventHandler.UserOfflineInstance = (uid, reason) =>
            {
                // Frees the pane that holds the departing uid in the map for the current mode.
                // When nothing matches, FirstOrDefault returns a default pair with value 0, so the
                // value check skips the update for unknown uids.
                if (!_isOpenScreenCapture)
                {
                    var pair = _remoteViewHandler.FirstOrDefault(s => s.Value == uid);
                    if (pair.Value == uid)
                    {
                        _remoteViewHandler.TryUpdate(pair.Key, 0, uid);
                        if (_remoteViewHandler.All(s => s.Value == 0))
                        {
                            IsEnableScreenCaptureButton = true;
                        }
                    }
                }
                else
                {
                    var pair = _screenShareRemoteViewHandler.FirstOrDefault(s => s.Value == uid);
                    if (pair.Value == uid)
                    {
                        _screenShareRemoteViewHandler.TryUpdate(pair.Key, 0, uid);
                        if (_remoteViewHandler.All(s => s.Value == 0))
                        {
                            IsEnableScreenCaptureButton = true;
                        }
                    }

                    // When a pane holds the uid, sends its handle on the UI thread with the hide token so a
                    // listener can hide that pane.
                    if (pair.Value == uid)
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Messenger.Default.Send(new MessengerTransmissionModel
                            {
                                TransmissionData = pair.Key
                            }, ConfigurationHelper.TokenHideVedioView);
                        });
                }
            };

            // 设置加入频道的回调函数
            _agroaEngine.AgroaEventHandler.JoinChannelSuccessInstance = (channel, uid, elapsed) =>
            {
                ShowContent +=
                    $"加入频道成功！ 频道为：{channel}, 用户id：{uid}, elapsed :{elapsed} \n";
            };

            // 设置错误回调函数
            _agroaEngine.AgroaEventHandler.ErrorEventInstance = (err, msg) =>
            {
                ShowContent += $"出错啦！ 错误码为：{err}, 消息：{msg} \n";
            };
        }
        /// <summary>
        /// Stores the role that JoinChannelAction later passes to SetClientRole.
        /// </summary>
        public void SetChoosedChanelName(CLIENT_ROLE_TYPE type)
        {
            _clientRoleType = type;
        }
        /// <summary>
        /// Toggles the channel state. Joining sets a communication channel profile and the stored
        /// role and joins the lesson's channel, and leaving calls LeaveChannel. In both cases the flag and the button label flip.
        /// </summary>
        private void JoinChannelAction()
        {
            if (!_isJoinChannel)
            {
                CHANNEL_PROFILE_TYPE type = CHANNEL_PROFILE_TYPE.CHANNEL_PROFILE_COMMUNICATION;
                _agroaEngine.SetChannelProfile(type);
                _agroaEngine.SetClientRole(_clientRoleType,string.Empty);
                _agroaEngine.JoinChannel(null, DynamicKeyModel.ChannlName, null, _currentUserId);
                _isJoinChannel = !_isJoinChannel;
                ButtonContent = @"离开频道";
            }
            else
            {
                _agroaEngine.LeaveChannel();
                _isJoinChannel = !_isJoinChannel;
                ButtonContent = @"加入频道";
            }
        }

        private async Task GetDynamicKeyModel()
        {
            await EngineProvider.ReadyToOpenClass(ViewModelHelper.ParameterTransmissionHelper.GetParameter<string>("takeClassLogId"), TakeClassType.FormalCourse);
            DynamicKeyModel = EngineProvider.DynamicKeyModel;
        }

        /// <summary>
        /// Reached from the engine callback. It shows the camera, toolkit and chat windows and
        /// minimizes the main window, with the window work marshalled to the UI thread. After that,
        /// OnOpenScreenShare runs on the calling thread.
        /// </summary>
        private void OnOpenScreenCaptrue()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                _cameraWindow.Show();
                _toolKitWindow.Show();
                _chatRoom.Show();
                Application.Current.MainWindow.WindowState = WindowState.Minimized;
            });
            OnOpenScreenShare();
        }

        /// <summary>
        /// Hides rather than closes, so the same windows can be shown again on the next share.
        /// </summary>
        private void OnStopScreenCaptrue()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                _cameraWindow.Hide();
                _toolKitWindow.Hide();
                _chatRoom.Hide();
            });
            OnCloseScreenShare();
        }

        /// <summary>
        /// Runs only from DisposeUnmanagedSource; Close ends the windows, unlike the Hide used when
        /// sharing stops.
        /// </summary>
        private void OnEndScreenCapture()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                _cameraWindow.Close();
                _toolKitWindow.Close();
                _chatRoom.Close();
            });
        }

        /// <summary>
        /// 开启屏幕共享时的动作
        /// </summary>
        private void OnOpenScreenShare()
        {
            // Detaches every bound camera pane by passing IntPtr.Zero for its uid, and leaves the
            // channel if at least one was bound. The map values are not reset here, so those uids
            // stay recorded.
            var leaveState = false;
            if (_isOpenScreenCapture)
            {
                foreach (var s in _remoteViewHandler)
                {
                    if (s.Value != 0)
                    {
                        _agroaEngine.SetupRemoteVideo(IntPtr.Zero, _renderMode, s.Value);
                        leaveState = true;
                    }
                }

                if (leaveState)
                {
                    _agroaEngine.LeaveChannel();
                }
            }
        }

        /// <summary>
        /// 结束屏幕共享时的动作
        /// </summary>
        private void OnCloseScreenShare()
        {
            // Works like OnOpenScreenShare on the share panes, but acts only when the flag is
            // already false.
            if (!_isOpenScreenCapture)
            {
                var state = false;
                foreach (var s in _screenShareRemoteViewHandler)
                {
                    if (s.Value != 0)
                    {
                        _agroaEngine.SetupRemoteVideo(IntPtr.Zero, _renderMode, s.Value);
                        state = true;
                    }
                }

                if (state)
                {
                    _agroaEngine.LeaveChannel();
                }
            }
        }

        /// <summary>
        /// The local tokens carry a bool mute flag. The remote tokens carry a Tuple of uid and mute
        /// flag, which is unpacked before calling the engine. UnRegisterMessenger removes these
        /// same four registrations.
        /// </summary>
        private void RegisterMessenger()
        {
            Messenger.Default.Register<bool>(this, ConfigurationHelper.TokenLocalMuteAudio, MuteLocalAudio);
            Messenger.Default.Register<bool>(this, ConfigurationHelper.TokenLocalMuteVedio, MuteLocalVedio);

            Messenger.Default.Register<Tuple<uint, bool>>(this, ConfigurationHelper.TokenRemoteMuteAudio,
                item => { MuteRemoteAudio(item.Item1, item.Item2); });
            Messenger.Default.Register<Tuple<uint, bool>>(this, ConfigurationHelper.TokenRemoteMuteVedio,
                item => { MuteRemoteVedio(item.Item1, item.Item2); });
        }

        private void UnRegisterMessenger()
        {
            Messenger.Default.Unregister<bool>(this, ConfigurationHelper.TokenLocalMuteAudio);
            Messenger.Default.Unregister<bool>(this, ConfigurationHelper.TokenLocalMuteVedio);
            Messenger.Default.Unregister<Tuple<uint, bool>>(this, ConfigurationHelper.TokenRemoteMuteAudio);
            Messenger.Default.Unregister<Tuple<uint, bool>>(this, ConfigurationHelper.TokenRemoteMuteVedio);
        }

        /// <summary>
        /// 静音本地音频
        /// </summary>
        private void MuteLocalAudio(bool mute)
        {
            // The mute handlers forward straight to the engine and keep no state, so this view
            // model does not track which streams are muted.
            _agroaEngine.MuteLocalAudioStream(mute);
        }

        /// <summary>
        /// 关闭本地视频
        /// </summary>
        private void MuteLocalVedio(bool mute)
        {
            _agroaEngine.MuteLocalVideoStream(mute);
        }

        /// <summary>
        /// 静音远程音频
        /// </summary>
        private void MuteRemoteAudio(uint uid, bool mute)
        {
            // The uid comes from the remote Messenger payload, so it must match a uid the engine
            // reported for this mute to apply to that user.
            _agroaEngine.MuteRemoteAudioStream(uid, mute);
        }

        /// <summary>
        /// 关闭远程视频
        /// </summary>
        private void MuteRemoteVedio(uint uid, bool mute)
        {
            _agroaEngine.MuteRemoteVideoStream(uid, mute);
        }

        private void GetSignalKey()
        {
            StringBuilder sb = new StringBuilder();
            string appId = _appId;
            string uid = "1500602196";
            sb.Append("1:");
            sb.Append(appId + ":");
            sb.Append(uid + ":");
        }
    }
}
