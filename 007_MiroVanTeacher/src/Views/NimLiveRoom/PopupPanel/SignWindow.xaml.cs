/*
 * Teacher sign-in window with three panels, ReadyToSign, Signing and Signed, of which exactly one
 * is visible for each TeacherSignState. The state arrives first through SetViewModel, then through
 * NotifyTeacherSignStateChanged messages. The button ends sign-in through the view model's
 * EndSignCommand and hides the window. Closing only hides it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;

namespace MiroVan.Teacher.Views.NimLiveRoom.PopupPanel
{
    /// <summary>
    /// SignWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SignWindow : Window
    {
        /// <summary>
        /// Assigned only by SetViewModel; ButtonBase_OnClick dereferences it, so SetViewModel must
        /// run before that button is clicked.
        /// </summary>
        private TeacherSignViewModel _viewModel;

        public SignWindow()
        {
            InitializeComponent();

            // Registered in the constructor, before any view model is set, so state messages
            // update the panels even before SetViewModel.
            RegisterMessenger();

            Closing += (sender, args) =>
            {
                Hide();
                args.Cancel = true;
            };
        }

        private void Drag_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // The command is executed with a null parameter, and the window hides right after.
            _viewModel.EndSignCommand.Execute(null);
            Hide();
        }

        public void ShowWindow()
        {
            Show();
        }

        public void SetViewModel(TeacherSignViewModel signViewModel)
        {
            _viewModel = signViewModel;
            DataContext = _viewModel;
            // Syncs the panels with the current state at once, because messages only report later
            // changes.
            OnSignStateChanged(signViewModel.State);
        }

        /// <summary>
        /// 签到状态改变时做UI相关的修改
        /// </summary>
        /// <param name="state"></param>
        private void OnSignStateChanged(TeacherSignState state)
        {
            // A value outside the three known states throws ArgumentOutOfRangeException.
            switch (state)
            {
                case TeacherSignState.UnSigned:
                    ReadyToSign.Visibility = Visibility.Visible;
                    Signing.Visibility = Visibility.Collapsed;
                    Signed.Visibility = Visibility.Collapsed;
                    break;
                case TeacherSignState.Signing:
                    ReadyToSign.Visibility = Visibility.Collapsed;
                    Signing.Visibility = Visibility.Visible;
                    Signed.Visibility = Visibility.Collapsed;
                    break;
                case TeacherSignState.Signed:
                    ReadyToSign.Visibility = Visibility.Collapsed;
                    Signing.Visibility = Visibility.Collapsed;
                    Signed.Visibility = Visibility.Visible;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }

        private void RegisterMessenger()
        {
            //签到时状态变化时UI相关改变
            MessengerHelper.MessengerRegister(this, CommonHelper.ConfigurationHelper.NotifyTeacherSignStateChanged, (MessengerTransmissionModel model) =>
            {
                // The payload must be a TeacherSignState; the direct cast fails for anything else.
                // The handler calls OnSignStateChanged on whichever thread sends the message.
                OnSignStateChanged((TeacherSignState)model.TransmissionData);
            });
        }
    }
}
