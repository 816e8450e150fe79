/*
 * Shows a prompt message in a draggable, non-modal window. The close request is cancelled and the
 * window hidden, so ShowWindow can reuse this instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiroVan.Teacher.Views.NimLiveRoom.PopupPanel
{
    /// <summary>
    /// CommonPromptPopup.xaml 的交互逻辑
    /// </summary>
    public partial class CommonPromptPopup : Window
    {
        public CommonPromptPopup()
        {
            InitializeComponent();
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

        /// <summary>
        /// Replaces the previous message, then shows the window.
        /// </summary>
        public void ShowWindow(string message)
        {
            MessageLabel.Text = message;
            Show();
        }
    }
}
