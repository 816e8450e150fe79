/*
 * Student sign-in window with three panels, ReadyToSign, Siged and NotSigned, of which exactly one
 * is visible for each StudentSignState. SetViewModel applies the current state, and
 * NotifyStudentSignStateChanged messages apply later ones on the application's dispatcher. The
 * button and a window close both only hide the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using MahApps.Metro.Controls;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;

namespace MiroVan.Teacher.Views.NimLiveRoom.PopupPanel
{
    /// <summary>
    /// StudentSignWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StudentSignWindow : Window
    {
        /// <summary>
        /// Stored and used as DataContext; SetViewModel sets it.
        /// </summary>
        private StudentSignViewModel _viewModel;

        public StudentSignWindow()
        {
            InitializeComponent();

            // Registered in the constructor, so messages reach the window before any view model is
            // set.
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
            Hide();
        }

        public void ShowWindow()
        {
            Show();
        }

        public void SetViewModel(StudentSignViewModel signViewModel)
        {
            _viewModel = signViewModel;
            DataContext = _viewModel;
            // Applies the state the view model already has, since messages only carry later
            // changes.
            OnSignStateChanged(signViewModel.State);
        }

        private void RegisterMessenger()
        {
            MessengerHelper.MessengerRegister(this, CommonHelper.ConfigurationHelper.NotifyStudentSignStateChanged, (MessengerTransmissionModel model) =>
            {
                // MahApps' Invoke extension on Application.Current runs the update on the UI
                // thread, whatever thread sends the message.
                Application.Current.Invoke(() =>
                {
                    // The payload must be a StudentSignState; the direct cast fails for anything
                    // else.
                    OnSignStateChanged((StudentSignState)model.TransmissionData);
                });
            });
        }

        private void OnSignStateChanged(StudentSignState state)
        {
            // NotBegin shows ReadyToSign, Signed shows Siged, and NotSign shows NotSigned; any
            // other value throws ArgumentOutOfRangeException.
            switch (state)
            {
                case StudentSignState.NotBegin:
                    ReadyToSign.Visibility = Visibility.Visible;
                    Siged.Visibility = Visibility.Collapsed;
                    NotSigned.Visibility = Visibility.Collapsed;
                    break;
                case StudentSignState.Signed:
                    ReadyToSign.Visibility = Visibility.Collapsed;
                    Siged.Visibility = Visibility.Visible;
                    NotSigned.Visibility = Visibility.Collapsed;
                    break;
                case StudentSignState.NotSign:
                    ReadyToSign.Visibility = Visibility.Collapsed;
                    Siged.Visibility = Visibility.Collapsed;
                    NotSigned.Visibility = Visibility.Visible;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }
    }
}
