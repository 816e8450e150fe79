/*
 * A teacher-side panel with three tabs: live chat, courseware history and sign-in records.
 * Everything is wired only when the current user is a teacher. Messenger subscriptions then add
 * incoming chat messages, join and leave notices, and sign records to their panels. SetDataContext
 * must supply the ChatRoomViewModel before the control's Loaded event, because Loaded loads
 * courseware history and sign records through it. Switching tabs changes which of three grids is
 * visible, and an unread dot appears when a message arrives while the chat tab is not selected.
 */
using MahApps.Metro.Controls;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.NimLiveRoom;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;
using MiroVan.ViewModel.UserControl;
using static MiroVan.CommonHelper.ConfigurationHelper;
using static MiroVan.CommonHelper.HttpHelper;
using static MiroVan.Teacher.Hepler.EmojiCharacterUtil;
using static MiroVan.Teacher.Hepler.MessengerHelper;
using UserAccountType = MiroVan.CommonHelper.UserAccountType;

namespace MiroVan.Teacher.CustomUserControl.Panel
{ 
    /// <summary>
    /// ChatAndHouseKeeper.xaml 的交互逻辑
    /// </summary>
    public partial class ChatAndHouseKeeper : UserControl
    {
        /// <summary>
        /// Set only by SetDataContext; sending, history loading and sign-record loading all go
        /// through it.
        /// </summary>
        private ChatRoomViewModel _chatRoomViewModel;
        public ChatAndHouseKeeper()
        {
            InitializeComponent();
            // For any other account type no handler or subscription below is attached, so the
            // control only shows its XAML.
            if (UserInfoProviderBase.CurrentUser.UserBaseInfo.type == UserAccountType.Teacher)
            {
                InitControls();
                RegisterMessenger();
                MessengerShowSignRecord();
                // Runs on each Loaded. Courseware history is fetched and appended every time,
                // while sign records are guarded by _isInitSignRecord.
                Loaded += async (sender, args) =>
                {
                    await InitHistoryCourseWareRecord();
                    await InitSignRecord();
                };
            }
        }

        /// <summary>
        /// Makes the sign-record load happen at most once, whether it is first triggered by Loaded
        /// or by opening the sign-record tab.
        /// </summary>
        private bool _isInitSignRecord;

        private async void ChatRoomToggleButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is ToggleButton toggle))
            {
                return;
            }

            // Clearing all three first makes the toggles act like radio buttons: the clicked one
            // always ends up the only checked one, even if the click had just unchecked it.
            SetAllToggleButtonNotChecked();
            toggle.IsChecked = true;
            switch (toggle.Name)
            {
                case "ChatRoomToggleButton":
                    ChatRoomGrid.Visibility = Visibility.Visible;
                    HistoryCorseWareGrid.Visibility = Visibility.Collapsed;
                    SignRecordGrid.Visibility = Visibility.Collapsed;
                    // Opening chat clears the unread dot that OnReciveMessage shows.
                    NofifyCirclyPanel.Visibility = Visibility.Collapsed;
                    break;
                case "HourseKeeperToggleButton":
                    ChatRoomGrid.Visibility = Visibility.Collapsed;
                    HistoryCorseWareGrid.Visibility = Visibility.Visible;
                    SignRecordGrid.Visibility = Visibility.Collapsed;
                    break;
                case "SignRecordToggleButton":
                    ChatRoomGrid.Visibility = Visibility.Collapsed;
                    HistoryCorseWareGrid.Visibility = Visibility.Collapsed;
                    SignRecordGrid.Visibility = Visibility.Visible;
                    // Loads sign records lazily if Loaded has not already done so.
                    await InitSignRecord();
                    break;
            }
        }

        private void SetAllToggleButtonNotChecked()
        {
            ChatRoomToggleButton.IsChecked = false;
            HourseKeeperToggleButton.IsChecked = false;
            SignRecordToggleButton.IsChecked = false;
        }

        public void SetDataContext(ChatRoomViewModel viewModel)
        {
            _chatRoomViewModel = viewModel;
            DataContext = _chatRoomViewModel;
            // The handlers are attached here rather than in the constructor, so each call adds one
            // more subscription to the emoji button and the picker border.
            EmojiToggleButtonRegister();
        }

        private void InitControls()
        {
            EmojiControl.OnEmojiSelected += EmojiControlOnOnEmojiSelected;
        }

        private void EmojiControlOnOnEmojiSelected(object sender, string hex)
        {
            // The picker reports a hex code; it is converted to a UTF-16 string and inserted at
            // the chat box's caret.
            var emojiUTF = EmojiCodeToUTF16String(hex);
            ChatTextBox.txtTextbox.CaretPosition.InsertTextInRun(emojiUTF);
        }

        private void ShowEmoji_OnClick(object sender, MouseButtonEventArgs e)
        {
            EmojiControl.WrapperAllBorder.Visibility = Visibility.Visible;
        }

        private void EmojiToggleButtonRegister()
        {
            EmojiButton.Checked += EmojiButtonOnChecked;
            // Losing focus is how the picker closes: clicking elsewhere collapses it and unchecks
            // the button.
            EmojiControl.WrapperAllBorder.LostFocus += EmojiControlOnLostFocus;
        }

        private void EmojiControlOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            var focusControl = routedEventArgs.OriginalSource;
            EmojiControl.WrapperAllBorder.Visibility = Visibility.Collapsed;
            EmojiButton.IsChecked = false;
        }

        private void EmojiButtonOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            if (EmojiButton.IsChecked != null)
            {
                if (EmojiButton.IsChecked.Value)
                {
                    EmojiControl.WrapperAllBorder.Visibility = Visibility.Visible;
                    // Focusing the border is what later lets its LostFocus fire and close the
                    // picker.
                    EmojiControl.WrapperAllBorder.Focus();
                }
            }
        }

        private void SendMessage_OnClick(object sender, RoutedEventArgs e)
        {
            string plainText = ChatTextBox.GetPlainText();
            // Whitespace-only input is ignored, and the box keeps its text.
            if (string.IsNullOrEmpty(plainText.Trim()))
            {
                return;
            }

            var msg = _chatRoomViewModel.SendPlainTextMessage(plainText);
            // The sent message is shown at once from the message the view model returns. The view
            // then scrolls to it and the box is cleared.
            LiveChatSendPanel liveChatSendPanel = new LiveChatSendPanel();
            liveChatSendPanel.SetDataContext(msg);
            MessageContent.Children.Add(liveChatSendPanel);
            ScrollViewerContent.ScrollToEnd();
            ChatTextBox.Clear();
        }

        private void RegisterMessenger()
        {
            MessengerRegister(this, MessageSendFail, MessageSendFailAction);
            MessengerRegister(this, RecivedMessage, MessageRecivedAction);
            MessageUserInOutNotify();
        }

        private void MessageSendFailAction(MessengerTransmissionModel messengerTransmissionModel)
        {
        }

        private void MessageRecivedAction(MessengerTransmissionModel messengerTransmissionModel)
        {
            if (!(messengerTransmissionModel.TransmissionData is UserMessageViewModel messageViewModel))
            {
                return;
            }

            // Panel creation and scrolling go through the application dispatcher, so they run on
            // the UI thread.
            Application.Current.Invoke(() =>
            {
                LiveChatRecivePanel liveChatRecivePanel = new LiveChatRecivePanel();
                liveChatRecivePanel.SetDataContext(messageViewModel);
                MessageContent.Children.Add(liveChatRecivePanel);
                ScrollViewerContent.ScrollToEnd();
            });
            // The dot is updated after every received message, including one that arrives while
            // chat is open, where it stays collapsed.
            OnReciveMessage();
        }

        /// <summary>
        /// 简单处理一下，老师不开播，看不到用户来了没
        /// </summary>
        private void MessageUserInOutNotify()
        {
            MessengerRegister(this, LiveUserJoin, model =>
            {
                Application.Current.Invoke(() =>
                {
                    // TransmissionData carries the user id. The label uses the UserInOutLabel
                    // resource, and FindResource throws if that resource cannot be found.
                    var userId = model.TransmissionData.ToString();
                    var label = new Label()
                    {
                        Content = $"{userId} 加入房间",
                        Style = FindResource("UserInOutLabel") as Style
                    };
                    MessageContent.Children.Add(label);
                    ScrollViewerContent.ScrollToEnd();
                });
            });
            MessengerRegister(this, LiveUserLeave, model =>
            {
                Application.Current.Invoke(() =>
                {
                    var userId = model.TransmissionData.ToString();
                    var label = new Label()
                    {
                        Content = $"{userId} 离开房间",
                        Style = FindResource("UserInOutLabel") as Style
                    };
                    MessageContent.Children.Add(label);
                    ScrollViewerContent.ScrollToEnd();
                });
            });
        }

        private void OnReciveMessage()
        {
            var isChecked = ChatRoomToggleButton.IsChecked;
            // Only an explicit false shows the dot. For example, a message that arrives while the
            // sign-record tab is open makes it visible.
            NofifyCirclyPanel.Visibility = isChecked != null && !isChecked.Value
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        private void MessengerShowSignRecord()
        {
            MessengerRegister(this, NotifyToShowSignInfo, ShowSignRecordAction);
        }

        private void ShowSignRecordAction(MessengerTransmissionModel messengerTransmissionModel)
        {
            if (!(messengerTransmissionModel.TransmissionData is SignRecordPanelViewModel recordPanelViewModel))
            {
                return;
            }

            SignRecordPanel panel = new SignRecordPanel();
            panel.SetViewModel(recordPanelViewModel);
            RecordContent.Children.Add(panel);
        }

        private async Task InitSignRecord()
        {
            if (_isInitSignRecord)
            {
                return;
            }

            // The flag is raised before the await, so a second call made while the first is still
            // fetching also returns at once.
            _isInitSignRecord = true;
            var result = await _chatRoomViewModel.GetInitSignRecordViewModel();
            foreach (var panelViewModel in result)
            {
                // Each panel is built through the dispatcher, so it is created on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    SignRecordPanel panel = new SignRecordPanel();
                    panel.SetViewModel(panelViewModel);
                    RecordContent.Children.Add(panel);
                });
            }
        }

        private async Task InitHistoryCourseWareRecord()
        {
            // Records are appended without first clearing HistoryRecordPanel.
            var result =
                await _chatRoomViewModel.InitHistoryCourseWareRecord();
            foreach (var item in result)
            {
                HistoryCourseWareRecord panel = new HistoryCourseWareRecord();
                panel.SetViewModel(item);
                HistoryRecordPanel.Children.Add(panel);
            }
        }
    }
}
