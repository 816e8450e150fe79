/*
 * Runs a three-step device check as a WPF view model. NextStepCommand moves _detectionProcess from
 * network to headset to camera, and each move swaps the visible content panel, recolors the step
 * indicators and resets the Next button. The network step loads the audio device lists and then
 * starts the engine's last-mile test; the first rated quality callback sets the signal image and
 * unlocks Next. The headset step runs the engine echo test while volume callbacks drive a meter
 * image, and any device change or refresh stops that test. The camera step lists DirectShow video
 * inputs through AForge, previews frames into the Image passed to the constructor, saves the
 * chosen camera name and finally sends a Messenger message. BeforeClose must be called on leaving,
 * to stop the echo test and the preview.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using AgroaInvoke;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Input;
using AForge.Video;
using AForge.Video.DirectShow;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.ViewModel.LiveRoom
{
    /// <summary>
    /// All engine calls go through the shared EngineProvider.AgoraEngine, so device choices,
    /// volumes and callback handlers set here change that one engine instance.
    /// </summary>
    public class EquipmentDetectionViewModel:ViewModelBase
    {
        //检测流程
        private DetectionProcess _detectionProcess;
        /// <summary>
        /// Path of the network-signal image. It starts as the loading animation and is replaced by
        /// one of the signal images when the first rated quality report arrives.
        /// </summary>
        private string _iamgeSource;
        private string _toolTipText;
        private string _toolTipColor;
        private bool _isVoiceButtonEnable;
        private string _process1BackGround;
        private Visibility _jumpButtonVisibility;
        private string _process2BackGround;
        private string _process3BackGround;
        /// <summary>
        /// Backing field for NextSetpIsEnable. Every step starts with it false. Only a finished
        /// check turns it on: a rated signal, a started echo test, or at least one camera found.
        /// </summary>
        private bool _nextSetpIsEnable1;
        private Visibility _contentProcess1;
        private Visibility _contentProcess2;
        private Visibility _contentProcess3;
        /// <summary>
        /// Device maps returned by the engine. Only the keys are used, both as the selected name
        /// and as the identifier passed to SetPlaybackDevice or SetRecordingDevice.
        /// </summary>
        private Dictionary<string, string> _playbackDeviceDic;
        private string _playBackDeviceSelectedName;
        private int _currentPlaybackVolumn;
        private  Dictionary<string, string> _recordingDeviceDic;
        private string _recordingDeviceSelectedName;
        private int _currentRecordingVolumn;
        private int _countDownNumber;//说话录音倒计时
        private Visibility _recordingVisibility;
        private Visibility _volumnVisibility;
        private string _volumnImage;
        /// <summary>
        /// Video inputs from the last enumeration. Their names are copied into _cameraNameList in
        /// the same order, and the moniker strings are taken from here to open a device.
        /// </summary>
        private FilterInfoCollection _cameraList;
        private ObservableCollection<string> _cameraNameList;
        private string _selectedCameraName;
        /// <summary>
        /// The capture device being previewed. It is replaced when the selected camera changes and
        /// is set to null by ClearLocalVedioObj once preview has stopped.
        /// </summary>
        private VideoCaptureDevice _localVideo;
        /// <summary>
        /// Set true by InitLoaclVedio when at least one camera exists, and StartPreview does
        /// nothing until then. No code in this class sets it back to false.
        /// </summary>
        private bool _isHasCamare;
        /// <summary>
        /// Image control supplied by the view. Every captured frame is written to its Source on the
        /// UI thread.
        /// </summary>
        private System.Windows.Controls.Image _vedioViewImage;
        //记录摄像头是否开始
        private bool _isStart;
        //记录回声测试是否开始
        private bool _isStartEchoTest;

        public string IamgeSource
        {
            get { return _iamgeSource; }
            set { _iamgeSource = value; RaisePropertyChanged(() => IamgeSource); }
        }

        public string ToolTipText
        {
            get { return _toolTipText; }
            set { _toolTipText = value; RaisePropertyChanged(() => ToolTipText); }
        }

        public string ToolTipColor
        {
            get { return _toolTipColor; }
            set { _toolTipColor = value; RaisePropertyChanged(() => ToolTipColor); }
        }
        public bool IsVoiceButtonEnable
        {
            get { return _isVoiceButtonEnable; }
            set { _isVoiceButtonEnable = value; RaisePropertyChanged(() => IsVoiceButtonEnable); }
        }

        public Visibility JumpButtonVisibility
        {
            get { return _jumpButtonVisibility; }
            set { _jumpButtonVisibility = value; RaisePropertyChanged(() => JumpButtonVisibility); }
        }

        public string Process1BackGround
        {
            get { return _process1BackGround; }
            set { _process1BackGround = value; RaisePropertyChanged(() => Process1BackGround); }
        }

        public string Process2BackGround
        {
            get { return _process2BackGround; }
            set { _process2BackGround = value; RaisePropertyChanged(() => Process2BackGround); }
        }

        public string Process3BackGround
        {
            get { return _process3BackGround; }
            set { _process3BackGround = value; RaisePropertyChanged(() => Process3BackGround); }
        }

        public bool NextSetpIsEnable
        {
            get { return _nextSetpIsEnable1; }
            set { _nextSetpIsEnable1 = value; RaisePropertyChanged(() => NextSetpIsEnable); }
        }
        
        public Visibility ContentProcess1
        {
            get { return _contentProcess1; }
            set { _contentProcess1 = value; RaisePropertyChanged(() => ContentProcess1); }
        }

        public Visibility ContentProcess2
        {
            get { return _contentProcess2; }
            set { _contentProcess2 = value; RaisePropertyChanged(() => ContentProcess2); }
        }

        public Visibility ContentProcess3
        {
            get { return _contentProcess3; }
            set { _contentProcess3 = value; RaisePropertyChanged(() => ContentProcess3); }
        }
        public Dictionary<string, string> PlaybackDeviceDic
        {
            get { return _playbackDeviceDic; }
            set { _playbackDeviceDic = value; RaisePropertyChanged(() => PlaybackDeviceDic); }
        }

        public string PalyBackDevicesSelectedName
        {
            get
            {
                return _playBackDeviceSelectedName;
            }
            // The first assignment, while the field is still null, only stores the name; that is
            // why InitAudioInfoAsync also calls SetPlaybackDevice itself. Any later, different
            // name switches the engine's playback device and stops a running echo test, so the
            // user has to start it again. The comparison is case-sensitive.
            set
            {
                //选择设备
                if (_playBackDeviceSelectedName == null)
                {
                    _playBackDeviceSelectedName = value;
                    RaisePropertyChanged(() => PalyBackDevicesSelectedName);
                }
                else
                {
                    //选择设备
                    if (!_playBackDeviceSelectedName.Equals(value))
                    {
                        _playBackDeviceSelectedName = value;
                        EngineProvider.AgoraEngine.SetPlaybackDevice(_playBackDeviceSelectedName);

                        StopRecording();
                        RaisePropertyChanged(() => PalyBackDevicesSelectedName);
                    }
                }
            }
        }

        public int CurrentPlaybackVolumn
        {
            get { return _currentPlaybackVolumn; }
            // The volume goes to the engine only when it differs from the stored value, so
            // assigning the same number again makes no engine call.
            set
            {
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
            get { return _recordingDeviceDic; }
            set { _recordingDeviceDic = value; RaisePropertyChanged(() => RecordingDeviceDic); }
        }

        public string RecordingDevicesSelectedName
        {
            get
            {
                return _recordingDeviceSelectedName;
            }
            // Same rule as the playback selection. The first set only stores the name, and later
            // changes switch the engine's recording device and stop the echo test.
            set
            {
                //选择设备
                if (_recordingDeviceSelectedName == null)
                {
                    _recordingDeviceSelectedName = value;
                    RaisePropertyChanged(() => RecordingDevicesSelectedName);
                }
                else
                {
                    //选择设备
                    if (!_recordingDeviceSelectedName.Equals(value))
                    {
                        _recordingDeviceSelectedName = value;
                        EngineProvider.AgoraEngine.SetRecordingDevice(_recordingDeviceSelectedName);
                        //停止语音检测
                        StopRecording();
                        RaisePropertyChanged(() => RecordingDevicesSelectedName);
                    }
                }

            }
        }

        public int CurrentRecordingkVolumn
        {
            get { return _currentRecordingVolumn; }
            // Same change-only rule as CurrentPlaybackVolumn, forwarding the value to
            // SetRecordingVolume.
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

        public int CountDownNumber
        {
            get { return _countDownNumber; }
            set { _countDownNumber = value;  RaisePropertyChanged(()=>CountDownNumber); }
        }

        public Visibility RecordingVisibility
        {
            get { return _recordingVisibility; }
            set { _recordingVisibility = value; RaisePropertyChanged(() => RecordingVisibility); }
        }

        public Visibility VolumnVisibility
        {
            get { return _volumnVisibility; }
            set { _volumnVisibility = value; RaisePropertyChanged(() => VolumnVisibility); }
        }

        public string VolumnImage
        {
            get { return _volumnImage; }
            set { _volumnImage = value;  RaisePropertyChanged(()=>VolumnImage); }
        }

        public FilterInfoCollection CameraList
        {
            get { return _cameraList; }
            // Appends each device name to CameraNameList and never clears it, so callers must
            // supply a new or cleared list first. InitLoaclVedio creates one and RefreshLocalVedio
            // clears it. CameraNameList must not be null when devices exist, and no
            // PropertyChanged is raised for CameraList itself.
            set
            {
                _cameraList = value;
                if (_cameraList!=null&& _cameraList.Count>0)
                {
                    for (int i = 0; i < _cameraList.Count; i++)
                    {
                        CameraNameList.Add(_cameraList[i].Name);
                    }
                }
            }
        }

        public ObservableCollection<string> CameraNameList
        {
            get { return _cameraNameList; }
            set { _cameraNameList = value;  RaisePropertyChanged(()=>CameraNameList); }
        }

        /// <summary>
        /// 摄像头选择的设备对应的名称
        /// </summary>
        public string SelectedCameraName
        {
            get { return _selectedCameraName; }
            // A new name is looked up case-insensitively in CameraList, which must already be set.
            // If it matches, the running preview is stopped, the old device reference is dropped,
            // a new VideoCaptureDevice is opened and previewed, and the name is saved to
            // configuration. If nothing matches, only the stored name changes. Assigning the
            // current name skips all of this but still raises PropertyChanged, which
            // RefreshLocalVedio relies on.
            set
            {
                if (value != _selectedCameraName)
                {
                    string cameraMonikerString = String.Empty;
                    for (int i = 0; i < CameraList.Count; i++)
                    {
                        if (value.Equals(CameraList[i].Name, StringComparison.OrdinalIgnoreCase))
                        {
                            cameraMonikerString = CameraList[i].MonikerString;
                            break;
                        }
                    }
                    if (!String.IsNullOrEmpty(cameraMonikerString))
                    {
                        //先停掉预览
                        if (_isStart)
                        {
                            // Has to run before ClearLocalVedioObj, which keeps the device while
                            // _isStart is true.
                            StopPreView();
                        }
                        //1. 先释放视频内存
                        ClearLocalVedioObj();
                        //2.重新实例化VideoCaptureDevice 
                        _localVideo = new VideoCaptureDevice(cameraMonikerString);
                        //3.开启预览
                        StartPreview();

                        //保存配置信息
                        ConfigurationFileOperate.ModifyConfiguration(model => { model.UseScreenCaptureCameraName = value; });
                    }
                }
                // Stored even when no camera matched, so the selection can name a device that is
                // not open.
                _selectedCameraName = value;
                RaisePropertyChanged(() => SelectedCameraName);
            }
        }

        public ICommand NextStepCommand { get; set; }
        public ICommand StartRecordingCommand { get; set; }
        public ICommand RefreshAudioCommand { get; set; }
        public ICommand RefreshCameraListCommand { get; set; }
        public ICommand JumpEquipmentDetectionCommand { get; set; }

        /// <summary>
        /// InitData runs first so bindings see the defaults. SetEngineCallBack then points the
        /// engine's error, last-mile, API-call and volume handlers at this instance, so the most
        /// recently constructed view model receives them.
        /// </summary>
        public EquipmentDetectionViewModel(System.Windows.Controls.Image image)
        {
            //初始化界面值
            InitData();
            _vedioViewImage = image;

            //初始化引擎回调
            SetEngineCallBack();

            //初始化事件
            NextStepCommand=new RelayCommand(NextStepAction);
            StartRecordingCommand=new RelayCommand(StartRecordingAction);
            RefreshAudioCommand=new RelayCommand(RefreshAudioAction);
            RefreshCameraListCommand=new RelayCommand(RefreshLocalVedio);
            // The skip button goes straight to the finishing message. It bypasses the remaining
            // checks and does not set IsCanJumpEquipmentDetection.
            JumpEquipmentDetectionCommand=new RelayCommand(CameraDetectionCompleted);
        }

        /// <summary>
        /// 初始化页面数据
        /// </summary>
        private void InitData()
        {
            // Begins at the network step with only step 1 highlighted and shown. Next stays
            // disabled until a rated quality result arrives.
            _detectionProcess = DetectionProcess.InternetDetectionProcess;
            IamgeSource = "../../Images/live/Signal/loading.gif";
            ToolTipText = "正在检测你的网络情况，请耐心等待！";
            ToolTipColor = "#4d4d4d";
            Process1BackGround = "#76c5d0";
            Process2BackGround = "#cccccc";
            Process3BackGround = "#cccccc";
            IsVoiceButtonEnable = true;
            NextSetpIsEnable = false;
            ContentProcess1 = Visibility.Visible;
            ContentProcess2 = Visibility.Collapsed;
            ContentProcess3 = Visibility.Collapsed;
            RecordingVisibility = Visibility.Visible;
            VolumnVisibility = Visibility.Collapsed;
            VolumnImage = "../../Images/live/voice/volumn1.png";
            CountDownNumber = 10;
            // The skip button follows the saved configuration flag, which the final Next click in
            // this class sets to true.
            JumpButtonVisibility = ConfigurationFileOperate.ConfigurationModel.IsCanJumpEquipmentDetection
                ? Visibility.Visible : Visibility.Collapsed;

        }

        /// <summary>
        /// 设置引擎回调
        /// </summary>
        private void SetEngineCallBack()
        {
            //1.回调事件设置
            EngineProvider.AgoraEngine.AgroaEventHandler.ErrorEventInstance = ErrorEventInstance;
            // Each handler slot is assigned rather than added to, so any handler set earlier on
            // the shared engine is replaced.
            EngineProvider.AgoraEngine.AgroaEventHandler.LastmileQualityEventInstance = LastmileQualityEventInstance;
            EngineProvider.AgoraEngine.AgroaEventHandler.ApiCallExecutedEventInstance = ApiCallExecutedEventInstance;
            EngineProvider.AgoraEngine.AgroaEventHandler.AudioVolumeIndicationEventInstance = AudioVolumeIndicationEventInstance;
        }

        /// <summary>
        /// 下一步事件
        /// </summary>
        private void NextStepAction()
        {
            // Each click advances one step according to _detectionProcess. Each completion method
            // sets the next state, so the order network, headset, camera cannot be changed from
            // the view.
            switch (_detectionProcess)
            {
                    //网络检测通过跳到音频检测
                case DetectionProcess.InternetDetectionProcess:
                    {
                        InternetDetectionCompleted();
                    }
                    break;
                    //耳机音频检测通过后，跳到摄像头检测
                case DetectionProcess.HeadsetDetectionProcess:
                    {
                        HeadsetDetectionCompleted();
                    }
                    break;
                    //完成通道
                case DetectionProcess.CameraDetectionProcess:
                    {
                        //保存配置信息
                        ConfigurationFileOperate.ModifyConfiguration(model =>
                        {
                            // Saved so that the next time the page opens, InitData shows the skip
                            // button.
                            model.IsCanJumpEquipmentDetection = true;
                        });
                        //跳转到正常教室
                        CameraDetectionCompleted();
                    }
                    break;
            }
        }

        /// <summary>
        /// 当离开页面时
        /// </summary>
        public void BeforeClose()
        {
            // Stops the echo test and volume reports before the engine's audio manager is
            // released. Then it stops the camera preview so ClearLocalVedioObj can drop the
            // device, because that method keeps the device while _isStart is true.
            StopRecording();
            EngineProvider.AgoraEngine.ReleaseAudioManagerIntptr();
            StopPreView();
            ClearLocalVedioObj();
            // The engine ignores null handlers, so empty ones take this page's place.
            EngineProvider.AgoraEngine.AgroaEventHandler.ErrorEventInstance = (err, msg) => { };
            EngineProvider.AgoraEngine.AgroaEventHandler.LastmileQualityEventInstance = quality => { };
            EngineProvider.AgoraEngine.AgroaEventHandler.ApiCallExecutedEventInstance = (apiName, errcode) => { };
            EngineProvider.AgoraEngine.AgroaEventHandler.AudioVolumeIndicationEventInstance = (speaker, speakerNumber, totalVolume) => { };
        }

        #region 网络连接
        /// <summary>
        /// 开始检测
        /// </summary>
        /// <returns></returns>
        public async Task StartInternetDectection()
        {
            // The audio devices are read before the last-mile test starts, so the headset step has
            // its lists ready. Quality results arrive later through LastmileQualityEventInstance.
            await InitAudioInfoAsync();
            EngineProvider.AgoraEngine.EnableLastmileTest();
        }
        /// <summary>
        /// 网络检测通过
        /// </summary>
        private void InternetDetectionCompleted()
        {
            // Moves to the headset step: steps 1 and 2 take the active color and only the step 2
            // panel is shown.
            _detectionProcess =DetectionProcess.HeadsetDetectionProcess;
            Process1BackGround = "#76c5d0";
            Process2BackGround = "#76c5d0";
            Process3BackGround = "#cccccc";
            ContentProcess1 = Visibility.Collapsed;
            ContentProcess2 = Visibility.Visible;
            ContentProcess3 = Visibility.Collapsed;
            //下一步不可以点击，除非开始录音
            NextSetpIsEnable = false;
            // WhenNoPlayOrRecordingDecvice, called next, replaces this prompt with a
            // missing-device warning when a list is empty.
            ToolTipText = "请点击麦克风，开始说话。";
            //初始化音频设备，音频测试这块
            WhenNoPlayOrRecordingDecvice();
        }


        /// <summary>
        /// 初始化音频设备，音频测试这块
        /// </summary>
        private async Task InitAudioInfoAsync()
        {
            // Does the same device setup as InitAudioInfo on a thread-pool thread, so the UI is
            // not blocked. It leaves out the missing-device prompt, which
            // InternetDetectionCompleted shows later.
            await Task.Run(() => {
                PlaybackDeviceDic = EngineProvider.AgoraEngine.GetPlaybackDevice();
                if (PlaybackDeviceDic != null && PlaybackDeviceDic.Count > 0)
                {
                    string currentPlayBackDevice = EngineProvider.AgoraEngine.GetCurrentPlayBackDevice();
                    // Falls back to the first key of the engine's dictionary when the engine
                    // reports no current device or one not in the list. For example, if the engine
                    // returns an empty current name, the first listed device is selected.
                    if (String.IsNullOrEmpty(currentPlayBackDevice) || !PlaybackDeviceDic.ContainsKey(currentPlayBackDevice))
                    {
                        // On this first run the selected-name field is still null, so the setter
                        // does not call the engine; the explicit SetPlaybackDevice call that
                        // follows is what switches the device.
                        PalyBackDevicesSelectedName = PlaybackDeviceDic.FirstOrDefault().Key;
                        EngineProvider.AgoraEngine.SetPlaybackDevice(PlaybackDeviceDic.FirstOrDefault().Key);
                    }
                    else
                    {
                        PalyBackDevicesSelectedName = currentPlayBackDevice;
                    }
                    // A negative reading is treated as unreadable, replaced by 50 and pushed to
                    // the engine.
                    CurrentPlaybackVolumn = EngineProvider.AgoraEngine.GetPlayBackDeviceVolumn();
                    if (CurrentPlaybackVolumn < 0)
                    {
                        CurrentPlaybackVolumn = 50;
                        EngineProvider.AgoraEngine.SetPlaybackDeviceVolume(CurrentPlaybackVolumn);
                    }
                }
                RecordingDeviceDic = EngineProvider.AgoraEngine.GetRecordingDevice();
                if (RecordingDeviceDic != null && RecordingDeviceDic.Count > 0)
                {
                    string currentRecordingDevice = EngineProvider.AgoraEngine.GetCurrentRecordingDevice();
                    if (String.IsNullOrEmpty(currentRecordingDevice) || !RecordingDeviceDic.ContainsKey(currentRecordingDevice))
                    {
                        // Same fallback as for playback. The explicit SetRecordingDevice covers
                        // the first-run case, where the setter only stores the name.
                        RecordingDevicesSelectedName = RecordingDeviceDic.FirstOrDefault().Key;
                        EngineProvider.AgoraEngine.SetRecordingDevice(RecordingDeviceDic.FirstOrDefault().Key);
                    }
                    else
                    {
                        RecordingDevicesSelectedName = currentRecordingDevice;
                    }
                    CurrentRecordingkVolumn = EngineProvider.AgoraEngine.GetRecordingDeviceVolumn();
                    if (CurrentRecordingkVolumn < 0)
                    {
                        CurrentRecordingkVolumn = 50;
                        EngineProvider.AgoraEngine.SetRecordingVolume(CurrentRecordingkVolumn);
                    }
                }
            });

        }

        /// <summary>
        /// Synchronous version of InitAudioInfoAsync, used by the refresh button. The selected-name
        /// fields are already set by then, so a different name assigned here also triggers the
        /// setter's engine switch. It ends by updating the missing-device prompt.
        /// </summary>
        private void InitAudioInfo()
        {
            PlaybackDeviceDic = EngineProvider.AgoraEngine.GetPlaybackDevice();
            if (PlaybackDeviceDic != null && PlaybackDeviceDic.Count > 0)
            {
                string currentPlayBackDevice = EngineProvider.AgoraEngine.GetCurrentPlayBackDevice();
                if (String.IsNullOrEmpty(currentPlayBackDevice) || !PlaybackDeviceDic.ContainsKey(currentPlayBackDevice))
                {
                    PalyBackDevicesSelectedName = PlaybackDeviceDic.FirstOrDefault().Key;
                    EngineProvider.AgoraEngine.SetPlaybackDevice(PlaybackDeviceDic.FirstOrDefault().Key);
                }
                else
                {
                    PalyBackDevicesSelectedName = currentPlayBackDevice;
                }
                CurrentPlaybackVolumn = EngineProvider.AgoraEngine.GetPlayBackDeviceVolumn();
                if (CurrentPlaybackVolumn < 0)
                {
                    CurrentPlaybackVolumn = 50;
                    EngineProvider.AgoraEngine.SetPlaybackDeviceVolume(CurrentPlaybackVolumn);
                }
            }
            RecordingDeviceDic = EngineProvider.AgoraEngine.GetRecordingDevice();
            if (RecordingDeviceDic != null && RecordingDeviceDic.Count > 0)
            {
                string currentRecordingDevice = EngineProvider.AgoraEngine.GetCurrentRecordingDevice();
                if (String.IsNullOrEmpty(currentRecordingDevice) || !RecordingDeviceDic.ContainsKey(currentRecordingDevice))
                {
                    RecordingDevicesSelectedName = RecordingDeviceDic.FirstOrDefault().Key;
                    EngineProvider.AgoraEngine.SetRecordingDevice(RecordingDeviceDic.FirstOrDefault().Key);
                }
                else
                {
                    RecordingDevicesSelectedName = currentRecordingDevice;
                }
                CurrentRecordingkVolumn = EngineProvider.AgoraEngine.GetRecordingDeviceVolumn();
                if (CurrentRecordingkVolumn < 0)
                {
                    CurrentRecordingkVolumn = 50;
                    EngineProvider.AgoraEngine.SetRecordingVolume(CurrentRecordingkVolumn);
                }
            }

            WhenNoPlayOrRecordingDecvice();
        }

        /// <summary>
        /// 当没有音频播放或录音设备的时候
        /// </summary>
        private void WhenNoPlayOrRecordingDecvice()
        {
            // Playback is checked before recording, so with neither device only the
            // missing-playback message shows. Either missing list disables the microphone button.
            if (PlaybackDeviceDic==null||PlaybackDeviceDic.Count<=0)
            {
                ToolTipText = "您电脑上没有音频播放设备！";
                ToolTipColor = "Red";
                IsVoiceButtonEnable = false;
            }
            else if(RecordingDeviceDic == null || RecordingDeviceDic.Count <= 0)
            {
                ToolTipText = "您电脑上没有麦克风！";
                ToolTipColor = "Red";
                IsVoiceButtonEnable = false;
            }
            else
            {
                ToolTipText = "请点击麦克风，开始说话。";
                ToolTipColor = "#4d4d4d";
                IsVoiceButtonEnable = true;
            }
        }
        #endregion

        #region 耳机检测
        /// <summary>
        /// 开始录制
        /// </summary>
        private void StartRecordingAction()
        {
            // Swaps the microphone button for the volume meter, turns on the volume reports that
            // drive AudioVolumeIndicationEventInstance, and starts the echo test. Next becomes
            // clickable as soon as the test starts, without waiting for any sound.
            RecordingVisibility = Visibility.Collapsed;
            VolumnVisibility = Visibility.Visible;
            ToolTipText = "您将在10s内听到您刚刚说的内容，如果听到请点击“下一步”否则，请重新选择 播放设备/麦克风设备";
            EngineProvider.AgoraEngine.EnableAudioVolumeIndication(300, 3);
            EngineProvider.AgoraEngine.StartEchoTest();
            // Tells StopRecording that there is a running test to undo.
            _isStartEchoTest = true;
            NextSetpIsEnable = true;
        }
        /// <summary>
        /// 停止录制
        /// </summary>
        private void StopRecording()
        {
            // Does nothing unless an echo test is running. That lets device changes, refresh,
            // moving on and closing all call it, even repeatedly.
            if (_isStartEchoTest)
            {
                EngineProvider.AgoraEngine.DisableAudioVolumeIndication();
                EngineProvider.AgoraEngine.StopEchoTest();
                RecordingVisibility = Visibility.Visible;
                VolumnVisibility = Visibility.Collapsed;
                _isStartEchoTest = false;
                //下一步不可以点击，除非开始录音
                NextSetpIsEnable = false;
                ToolTipText = "请点击麦克风，开始说话。";
            }
        }

        /// <summary>
        /// 点击刷新音频设备
        /// </summary>
        private void RefreshAudioAction()
        {
            // Stops the echo test before the device lists are read again.
            StopRecording();
            //获取音频输出设备 和输入设备,并挂载出来
            InitAudioInfo();
        }

        /// <summary>
        /// 耳机音频检测完成
        /// </summary>
        private void HeadsetDetectionCompleted()
        {
            // The echo test stops before the camera step begins. Next is turned off here, but
            // WhenNoCamera inside InitLoaclVedio turns it back on when a camera exists.
            StopRecording();
            _detectionProcess = DetectionProcess.CameraDetectionProcess;
            Process1BackGround = "#76c5d0";
            Process2BackGround = "#76c5d0";
            Process3BackGround = "#76c5d0";
            ContentProcess1 = Visibility.Collapsed;
            ContentProcess2 = Visibility.Collapsed;
            ContentProcess3 = Visibility.Visible;
            NextSetpIsEnable = false;
            ToolTipText = "请确保摄像头能够正常工作，若正常工作请点击 “下一步”进入虚拟教室";
            InitLoaclVedio();
            StartPreview();
        }

        #region 摄像头检测
        /// <summary>
        /// 清空本地视频对象
        /// </summary>
        private void ClearLocalVedioObj()
        {
            // Drops the reference only when preview is stopped, so callers stop preview first.
            // Nothing is disposed here; SignalToStop has already told the capture thread to
            // finish.
            if (!_isStart)
            {
                _localVideo = null;
            }
        }

        /// <summary>
        /// Creates a new name list before listing devices, because the CameraList setter appends
        /// names. Assigning the saved name runs the SelectedCameraName setter, which already opens
        /// and previews a camera that matches case-insensitively. The loop below then matches
        /// case-sensitively. For example, with saved "Cam B" and devices "Cam A" and "Cam B", Cam B
        /// is used; with a saved name that is not listed, Cam A is used and saved.
        /// </summary>
        private void InitLoaclVedio()
        {
            CameraNameList=new ObservableCollection<string>();
            CameraList = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            SelectedCameraName = ConfigurationFileOperate.ConfigurationModel.UseScreenCaptureCameraName;
            if (CameraList.Count > 0)
            {
                if (!String.IsNullOrEmpty(SelectedCameraName))
                {
                    for (int i = 0; i < CameraList.Count; i++)
                    {
                        if (CameraList[i].Name.Equals(SelectedCameraName))
                        {
                            _localVideo = new VideoCaptureDevice(CameraList[i].MonikerString);
                            SelectedCameraName = CameraList[i].Name;
                            break;
                        }
                    }
                }

                // Reached when there is no saved name or no exact match. It falls back to the
                // first device and saves that device's name.
                if (_localVideo == null)
                {
                    _localVideo = new VideoCaptureDevice(CameraList[0].MonikerString);
                    SelectedCameraName = CameraList[0].Name;
                    ConfigurationFileOperate.ModifyConfiguration(model => { model.UseScreenCaptureCameraName = SelectedCameraName; });
                }

                _isHasCamare = true;
            }
            //当没有摄像头提示下
            WhenNoCamera();
        }
        /// <summary>
        /// Runs on AForge's capture thread for every frame. The frame is cloned because the bitmap
        /// in the event arguments is not kept valid after the handler returns. The converted image
        /// is frozen so another thread may use it, and Dispatcher.Invoke blocks the capture thread
        /// until the UI thread has set Source.
        /// </summary>
        private void LocalVideoOnNewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            Bitmap image = (Bitmap)eventArgs.Frame.Clone();
            var bi = image.BitmapToBitmapImage();
            bi.Freeze();
            image.Dispose();
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                _vedioViewImage.Source = bi;
            });
        }

        /// <summary>
        /// 开始预览视频
        /// </summary>
        public void StartPreview()
        {
            // The guard stops the frame handler from being subscribed twice, and makes this do
            // nothing when no camera was found.
            if (_isHasCamare&&!_isStart)
            {
                //添加视频事件
                _localVideo.NewFrame += LocalVideoOnNewFrame;
                _localVideo.Start();
                _isStart = true;
            }
        }

        /// <summary>
        /// 关闭预览视频
        /// </summary>
        public void StopPreView()
        {
            // Unsubscribes before SignalToStop so no more frames reach the Image. SignalToStop
            // does not wait for the capture thread to end.
            if (_isStart)
            {
                //删除视频事件
                _localVideo.NewFrame -= LocalVideoOnNewFrame;
                _localVideo.SignalToStop();
                _isStart = false;
            }
        }

        #endregion
        #endregion

        #region 镜头检测
        /// <summary>
        /// 刷新摄像头列表
        /// </summary>
        private void RefreshLocalVedio()
        {
            // Remembers the selection, clears the names and lists devices again; the CameraList
            // setter refills the names. If the camera is still present, assigning the same name
            // leaves the running device alone and only raises PropertyChanged, so the view
            // reselects it after the clear. If it is gone, the selection and the open device stay
            // as they were.
            var name = SelectedCameraName;
            CameraNameList.Clear();
            CameraList = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            if (CameraNameList.Contains(name))
            {
                SelectedCameraName = name;
            }
            WhenNoCamera();
        }
        /// <summary>
        /// 当没有镜头的时候
        /// </summary>
        private void WhenNoCamera()
        {
            // Next is enabled whenever CameraList holds at least one device.
            if (CameraNameList==null||CameraList.Count<=0)
            {
                ToolTipText = "您电脑上没有摄像头！";
                ToolTipColor = "Red";
                NextSetpIsEnable = false;
            }
            else
            {
                ToolTipText = "请确保摄像头能够正常工作，若正常工作请点击 “下一步”进入虚拟教室";
                ToolTipColor = "#4d4d4d";
                NextSetpIsEnable = true;
            }
        }
        #endregion

        /// <summary>
        /// 完成摄像头配置
        /// </summary>
        private void CameraDetectionCompleted()
        {
            // Stops preview so the capture thread stops writing to the Image. The message is then
            // sent under TokenEquipmentDetectionCompleted for whatever is registered to receive
            // it.
            StopPreView();
            Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.TokenEquipmentDetectionCompleted);
        }

        #region 引擎回调事件
        /// <summary>
        /// Reports of executed API calls are received and ignored.
        /// </summary>
        private void ApiCallExecutedEventInstance(string apiName, int errcode)
        {
        }
        private void LastmileQualityEventInstance(int quality)
        {
            // Only qualities 1 to 6 produce a result. Any other value leaves the loading image,
            // keeps the test running and keeps Next disabled. Qualities 2 and 3 show the same text
            // with different images, and 5 and 6 also turn the text red.
            switch (quality)
            {
                    //很好
                case 1:
                    SignalResultSetting("../../Images/live/Signal/Signal6.png", "信号很好，请点击下一步");
                    break;
                    //好
                case 2:
                    SignalResultSetting("../../Images/live/Signal/Signal5.png", "信号良好，请点击下一步");
                    break;
                    //一般
                case 3:
                    SignalResultSetting("../../Images/live/Signal/Signal4.png", "信号良好，请点击下一步");
                    break;
                    //稍差
                case 4:
                    SignalResultSetting("../../Images/live/Signal/Signal3.png", "信号一般，请点击下一步");
                    break;
                    //很差，但仍可通话
                case 5:
                    SignalResultSetting("../../Images/live/Signal/Signal2.png", "信号较差，建议检查一下网络，否则直播中会出现卡顿现象");
                    ToolTipColor = "Red";
                    break;
                    //极差
                case 6:
                    SignalResultSetting("../../Images/live/Signal/Signal1.png", "信号很差, 建议检查一下网络，否则直播中会出现卡顿现象！");
                    ToolTipColor = "Red";
                    break;
            }
        }
        /// <summary>
        /// 信号设置结果
        /// </summary>
        /// <param name="image"></param>
        /// <param name="msg"></param>
        private void SignalResultSetting(string image, string msg)
        {
            // Turns off the last-mile test after the first rated result, so one report decides
            // this step, and unlocks Next.
            IamgeSource = image;
            ToolTipText = msg;
            EngineProvider.AgoraEngine.DisableLastmileTest();
            NextSetpIsEnable = true;
        }
        private void ErrorEventInstance(int err, string msg)
        {
            // Every engine error becomes an exception thrown from the callback, carrying the
            // engine's message and error code.
            throw new Exception(String.Format("直播引擎出错，{0},错误码：{1}", msg,err));
        }

        private void AudioVolumeIndicationEventInstance(IntPtr speeaker, uint speakerNumber, int totalVolume)
        {
            // Integer division groups the total volume into steps of 51: 0–50 gives 0, 51–101
            // gives 1, up to 255–305 giving 5. For example, 120 / 51 = 2 shows volumn3.png. A
            // nonzero volume under 51 is raised to 1 below, so only exact silence shows
            // volumn1.png. Results of 6 or more fall to the default image.
            int value = Convert.ToInt32(totalVolume / Convert.ToInt32(51));
            //检测到底层是静音不显示，但是这个因为人体平时也是有声音的所以这里给它直接调成最小
            if (totalVolume != 0 && value == 0)
            {
                value = 1;
            }
            switch (value)
            {
                case 0:
                    VolumnImage = "../../Images/live/voice/volumn1.png";
                    break;
                case 1:
                    VolumnImage = "../../Images/live/voice/volumn2.png";
                    break;
                case 2:
                    VolumnImage = "../../Images/live/voice/volumn3.png";
                    break;
                case 3:
                    VolumnImage = "../../Images/live/voice/volumn4.png";
                    break;
                case 4:
                    VolumnImage = "../../Images/live/voice/volumn5.png";
                    break;
                case 5:
                    VolumnImage = "../../Images/live/voice/volumn6.png";
                    break;
                default:
                    VolumnImage = "../../Images/live/voice/volumn1.png";
                    break;
            }
        }
        #endregion

    }
}
