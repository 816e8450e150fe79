/*
 * Settings window that previews the local video in VedioImage. The view model is created on the
 * first ShowWindow because it needs that image element. Every show sets the local video callback,
 * and every hide, through the close button or a cancelled close, releases it.
 */
using System.Windows;
using System.Windows.Input;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;

namespace MiroVan.Teacher.Views.NimLiveRoom.PopupPanel
{
    /// <summary>
    /// LivingSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LivingSettingWindow : Window
    {
        /// <summary>
        /// Stays null until the first ShowWindow; the null-conditional calls let the window be
        /// closed before it was ever shown.
        /// </summary>
        private LivingSettingViewModel _viewModel = null;

        public LivingSettingWindow()
        {
            InitializeComponent();

            Closing += (sender, args) =>
            {
                Hide();
                _viewModel?.ReleasLocalVedioCallBack();
                args.Cancel = true;
            };
        }

        private void Drag_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Hide();
            _viewModel?.ReleasLocalVedioCallBack();
        }

        public void ShowWindow()
        {
            if (_viewModel == null)
            {
                _viewModel = new LivingSettingViewModel(VedioImage);
                DataContext = _viewModel;
            }

            Show();
            // Called after Show on every showing, to pair with the release done on each hide.
            _viewModel.SetLoaclVeidoCallBack();
        }
    }
}
