/*
 * Chat panel for a live room that sends plain text and gift messages through ChatRoomViewModel.
 * Sent and received messages are shown as panels in MessageContent. The emoji and gift pickers
 * open when their toggle buttons are checked and close when their border loses focus. Picker
 * events and messenger subscriptions are wired only for student accounts. SetDataContext must run
 * before any send, since the send paths use the view model it stores.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices;
using MiroVan.Teacher.Hepler;
using MiroVan.Teacher.Views.NimLiveRoom.PopupPanel;
using MiroVan.ViewModel.NimLiveRoom;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// StudentChatRoom.xaml 的交互逻辑
    /// </summary>
    public partial class StudentChatRoom : UserControl
    {
        private ChatRoomViewModel _chatRoomViewModel;
        private TipOffWindow _tipOffWindow;

        public StudentChatRoom()
        {
            InitializeComponent();
            // Other account types get the layout but no emoji, gift or incoming-message handling.
            if (UserInfoProviderBase.CurrentUser.UserBaseInfo.type == UserAccountType.Student)
            {
                InitControls();
                RegisterMessenger();
            }
        }

        public void SetDataContext(ChatRoomViewModel viewModel)
        {
            _chatRoomViewModel = viewModel;
            this.DataContext = _chatRoomViewModel;
            // Handlers are added on each call, so calling SetDataContext twice makes each toggle
            // and focus handler run twice.
            EmojiToggleButtonRegister();
            GiftToggleButtonRegister();
        }


        #region Private Methods

        private void InitControls()
        {
            EmojiControl.OnEmojiSelected += EmojiControlOnOnEmojiSelected;
            GiftControl.OnGiftGived += GiftControlOnOnGiftGived;
        }

        private void EmojiControlOnOnEmojiSelected(object sender, string hex)
        {
            // The picker reports a hex code, which is turned into its UTF-16 text and inserted at
            // the caret of the rich text box.
            string inputText = EmojiCharacterUtil.EmojiCodeToUTF16String(hex);
            ChatTextBox.txtTextbox.CaretPosition.InsertTextInRun(inputText);
        }

        private void EmojiToggleButtonRegister()
        {
            EmojiButton.Checked += EmojiButtonOnChecked;
            EmojiControl.WrapperAllBorder.LostFocus += EmojiControlOnLostFocus;
        }

        private void EmojiControlOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            var orgSource = routedEventArgs.OriginalSource;
            // Hiding the picker and unchecking the button together means the next click checks the
            // button again and raises Checked once more.
            EmojiControl.WrapperAllBorder.Visibility = Visibility.Hidden;
            EmojiButton.IsChecked = false;
        }
        private void EmojiButtonOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            if (EmojiButton.IsChecked != null)
            {
                bool isChecked = EmojiButton.IsChecked.Value;
                if (isChecked)
                {
                    EmojiControl.WrapperAllBorder.Visibility = Visibility.Visible;
                    // Focusing the border is what lets its LostFocus close the picker once focus
                    // moves elsewhere.
                    EmojiControl.WrapperAllBorder.Focus();
                }
            }
        }


        private void GiftControlOnOnGiftGived(object sender, string s)
        {
            // The gift id from GiftPanel is sent through the view model, and the returned message
            // view model is shown as a sent panel at the end of the list.
            var viewMdoel = _chatRoomViewModel.SendGiftMessage(s);
            LiveChatSendPanel panel = new LiveChatSendPanel();
            panel.SetDataContext(viewMdoel);
            MessageContent.Children.Add(panel);
            ScrollViewerContent.ScrollToEnd();
        }


        private void GiftToggleButtonRegister()
        {
            GiftButton.Checked += GiftButtonOnChecked;
            GiftControl.WrapperAllBorder.LostFocus += GiftControlOnLostFocus;
        }

        private void GiftControlOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            var orgSource = routedEventArgs.OriginalSource;
            GiftControl.WrapperAllBorder.Visibility = Visibility.Hidden;
            GiftButton.IsChecked = false;
        }
        private void GiftButtonOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            if (GiftButton.IsChecked != null)
            {
                bool isChecked = GiftButton.IsChecked.Value;
                if (isChecked)
                {
                    GiftControl.WrapperAllBorder.Visibility = Visibility.Visible;
                    GiftControl.WrapperAllBorder.Focus();
                }
            }
        }

        private void TipOff_OnClick(object sender, RoutedEventArgs e)
        {
            (_tipOffWindow ?? (_tipOffWindow = new TipOffWindow())).ShowWindow();
        }

        private void SendMessage_OnClick(object sender, RoutedEventArgs e)
        {
            string txt = ChatTextBox.GetPlainText();
            // Text made only of whitespace is not sent, and the box keeps its content in that
            // case.
            if (string.IsNullOrEmpty(txt.Trim()))
            {
                return;
            }

            var viewMdoel= _chatRoomViewModel.SendPlainTextMessage(txt);
            LiveChatSendPanel panel = new LiveChatSendPanel();
            panel.SetDataContext(viewMdoel);
            MessageContent.Children.Add(panel);
            ScrollViewerContent.ScrollToEnd();
            // The box is cleared only after the message has been handed to the view model and
            // shown.
            ChatTextBox.Clear();
        }



        private void RegisterMessenger()
        {
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.MessageSendFail, MessageSendFailAction);
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.RecivedMessage, MessageRecivedAction);
        }

        private void MessageSendFailAction(MessengerTransmissionModel messengerTransmissionModel)
        {
        }


        private void MessageRecivedAction(MessengerTransmissionModel messengerTransmissionModel)
        {
            // Payloads that are not a UserMessageViewModel are ignored.
            var messageViewModel = messengerTransmissionModel.TransmissionData as ViewModel.UserControl.UserMessageViewModel;
            if (messageViewModel == null)
            {
                return;
            }

            // Building and adding the panel runs through the application's dispatcher, so the WPF
            // controls are created on the UI thread whichever thread raised the message.
            Application.Current.Invoke(() =>
            {
                var recivedMessagePanel = new LiveChatRecivePanel();
                recivedMessagePanel.SetDataContext(messageViewModel);
                MessageContent.Children.Add(recivedMessagePanel);
                ScrollViewerContent.ScrollToEnd();
            });
        }

        #endregion

    }
}
