/*
 * Builds the live classroom window. It creates NimTestViewModel, hands its camera and chat-room
 * view models to the child panels, and keeps the countdown popup in step with the view model. It
 * also reacts to messages about notices, quitting, kick-outs, reconnects and screen locking.
 * Closing goes through the view model: confirming the quit dialog calls CloseLiveRoom, and the
 * window closes only once TokenCloseLiveRoom arrives and Release has been awaited.
 */
using System.Windows;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices;
using MiroVan.Teacher.Hepler;
using MiroVan.Teacher.Views.NimLiveRoom.PopupPanel;
using MiroVan.ViewModel.NimLiveRoom;
using MiroVan.ViewModel.NimLiveRoom.Request;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.Views.NimLiveRoom
{
    /// <summary>
    /// 直播教室窗口：承载 NimTestViewModel（放大的摄像头画面显示在 ExpandImage 中）
    /// </summary>
    public partial class VirtualRoom : Window
    {
        private readonly NimTestViewModel _viewModel;
        private readonly LiveQuitWindow _liveQuitWindow = new LiveQuitWindow();
        private readonly LivingSettingWindow _livingSettingWindow = new LivingSettingWindow();
        private readonly CountDownPopupViewModel _countDownPopupViewModel = new CountDownPopupViewModel();

        public VirtualRoom()
        {
            InitializeComponent();
            // _viewModel is still null at this point; the whiteboard handlers only reach it when
            // they fire later.
            InitWhiteboard();
            _viewModel = new NimTestViewModel(ExpandImage);
            DataContext = _viewModel;
            CameraPanel.SetDataContext(_viewModel.LiveCameraViewModel);
            TeacherChatRoom.SetDataContext(_viewModel.ChatRoomViewModel);
            StudentChatRoom.SetDataContext(_viewModel.ChatRoomViewModel);
            CountDownPopup.SetDataContext(_countDownPopupViewModel);
            // Any property change copies both countdown values, whichever property actually
            // changed.
            _viewModel.PropertyChanged += (sender, args) =>
            {
                _countDownPopupViewModel.Minute = _viewModel.CountDownMinute;
                _countDownPopupViewModel.Secods = _viewModel.CountDownSeconds;
            };
            // Only teachers get the button that locks students' screens.
            LockScreenButton.Visibility = UserInfoProviderBase.CurrentUser.UserType == UserAccountType.Teacher ? Visibility.Visible : Visibility.Collapsed;
            LockScreenButton.Checked += (sender, args) => _viewModel.LockScreen();
            LockScreenButton.Unchecked += (sender, args) => _viewModel.ReleaseScreen();
            ToolKit.OnBurshTypeChanged += (sender, args) =>
            {
                if (args.ScreenBurshType == ScreenBurshType.Setting)
                {
                    _livingSettingWindow.ShowWindow();
                }
            };
            _liveQuitWindow.EnsureClickEvent += (sender, args) =>
            {
                // Hidden rather than closed, so the same dialog instance can be shown again.
                _liveQuitWindow.Hide();
                _viewModel.CloseLiveRoom();
            };
            MessengerRegister();
            InitLiveClassTools();
        }

        private void ShowInformation(string message)
        {
            Dispatcher.Invoke(() => InformationPopup.SetDataContext(new InformationPopupViewModel { InfomationText = message }));
        }

        private void MessengerRegister()
        {
            // 倒计时、休息、延时、自动退出等提示；CloseCountDownPanel 关闭倒计时面板
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenLiveInfoPopup, model =>
            {
                // There are three payload cases. A ready popup view model is shown as is, a
                // CommonMessageModel may toggle the countdown panel and show its text, and
                // anything else is ignored.
                if (model.TransmissionData is InformationPopupViewModel informationPopupViewModel)
                {
                    Dispatcher.Invoke(() => InformationPopup.SetDataContext(informationPopupViewModel));
                    return;
                }
                if (!(model.TransmissionData is CommonMessageModel messageModel))
                {
                    return;
                }
                if (messageModel.CommonMessageType != LiveCommonMessageType.Normal)
                {
                    // Normal leaves the panel as it is, CloseCountDownPanel closes it, and every
                    // other type opens it.
                    _countDownPopupViewModel.IsOpen = messageModel.CommonMessageType != LiveCommonMessageType.CloseCountDownPanel;
                }
                if (!string.IsNullOrEmpty(messageModel.Message))
                {
                    ShowInformation(messageModel.Message);
                }
            });
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenStartWaringCountDownAnimation, model => CountDownPopup.StartWaringAnimation());
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenLiveQuitPopup, model => _liveQuitWindow.ShowWindow(model.ShowMessage));
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenCloseLiveRoom, async model =>
            {
                // Close runs only after Release completes.
                await _viewModel.Release();
                Close();
            });
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.LiveKickOut, model => Dispatcher.Invoke(Close));
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.LiveConnectionLostNotify, model => ShowInformation("网络连接已断开，正在重新连接..."));
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.LiveReconnectionNotify, model => ShowInformation("网络已重新连接"));
            // Exception texts from any layer appear in the room's information popup.
            MessengerHelper.MessengerRegister<string>(this, ConfigurationHelper.TokenExceptionHandler, ShowInformation);
            // 学生端：老师锁屏时教室置顶，解除后恢复
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.StudentLockScreen, model =>
                Dispatcher.Invoke(() => Topmost = Equals(model.TransmissionData, MessageType.PcLockScreen)));
        }
    }
}
