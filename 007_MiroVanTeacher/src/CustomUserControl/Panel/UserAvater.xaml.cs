/*
 * Shows a user's avatar bound to a UserAvaterViewModel and resets its camera image to the
 * LiveCameraDefaultImage resource. The reset happens both when the view model is attached and when
 * a user-leave-room message arrives. SetDataContext must run before such a message, because the
 * message handler writes through _viewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// UserAvater.xaml 的交互逻辑
    /// </summary>
    public partial class UserAvater : UserControl
    {
        private UserAvaterViewModel _viewModel;

        public UserAvater()
        {
            InitializeComponent();
            //用户离开房间，取消摄像头显示
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenUserLeaveRoom, (MessengerTransmissionModel model) =>
            {
                try
                {
                    // Runs the swap on the application dispatcher, where FindResource and the
                    // bound property are used; any exception is printed to the console and
                    // rethrown.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        _viewModel.CameraImageSource = (System.Windows.Media.Imaging.BitmapImage)FindResource("LiveCameraDefaultImage");
                    });
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }
            });
        }

        public void SetDataContext(UserAvaterViewModel viewModel)
        {
            _viewModel = viewModel;
            // Resets the camera image before binding, so the control first shows the default
            // picture.
            viewModel.CameraImageSource = (System.Windows.Media.Imaging.BitmapImage) FindResource("LiveCameraDefaultImage");
            this.DataContext = viewModel;

        }
    }
}
