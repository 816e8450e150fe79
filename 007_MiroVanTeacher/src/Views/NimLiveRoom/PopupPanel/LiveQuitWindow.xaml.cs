/*
 * Reusable confirmation window. ShowWindow sets the message text and shows the window, and the
 * cancel button hides it. The confirm button raises EnsureClickEvent without hiding, which leaves
 * the outcome to subscribers.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace MiroVan.Teacher.Views.NimLiveRoom.PopupPanel
{
    /// <summary>
    /// LiveQuitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LiveQuitWindow : Window
    {
        public event EventHandler EnsureClickEvent;
        public LiveQuitWindow()
        {
            InitializeComponent();
            // Closing is cancelled and replaced by Hide, so the same instance can be shown again.
            this.Closing += (sender, args) =>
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

        public void ShowWindow(string message)
        {
            MessageLabel.Text = message;
            Show();
        }

        protected virtual void OnEnsureClickEvent()
        {
            EnsureClickEvent?.Invoke(this, EventArgs.Empty);
        }

        private void SureButton_OnClick(object sender, RoutedEventArgs e)
        {
            OnEnsureClickEvent();
        }
    }
}
