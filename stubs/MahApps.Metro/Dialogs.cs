// Plain stand-in for the MahApps.Metro dialogs: a message or progress dialog is a small window owned
// by the MetroWindow, showing the title, the message and one button (the settings' texts).
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        /// <summary>
        /// Only Affirmative exists here; MahApps also defines styles with negative and auxiliary
        /// buttons.
        /// </summary>
        Affirmative
    }

    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; } = "OK";
        public string NegativeButtonText { get; set; } = "Cancel";
    }

    public class ProgressDialogController
    {
        private readonly Window _window;
        private readonly ProgressBar _progressBar;

        internal ProgressDialogController(Window window, ProgressBar progressBar, Button cancelButton)
        {
            _window = window;
            _progressBar = progressBar;
            cancelButton.Click += (sender, args) => Canceled?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// MahApps' controller also offers IsCanceled and setters for progress and message, which
        /// this stub lacks.
        /// </summary>
        public event EventHandler Canceled;

        public void SetIndeterminate()
        {
            _progressBar.IsIndeterminate = true;
        }

        public Task CloseAsync()
        {
            _window.Close();
            return Task.CompletedTask;
        }
    }

    public static class DialogManager
    {
        /// <summary>
        /// Completes a plain Task on any close, by the button or the title bar, and ignores style;
        /// MahApps returns Task&lt;MessageDialogResult&gt; naming the button pressed.
        /// </summary>
        public static Task ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            var closed = new TaskCompletionSource<bool>();
            var button = new Button { Content = (settings ?? new MetroDialogSettings()).AffirmativeButtonText };
            var dialog = CreateDialog(window, title, message, null, button);
            button.Click += (sender, args) => dialog.Close();
            dialog.Closed += (sender, args) => closed.TrySetResult(true);
            dialog.Show();
            return closed.Task;
        }

        public static Task<ProgressDialogController> ShowProgressAsync(this MetroWindow window, string title,
            string message, bool isCancelable = false, MetroDialogSettings settings = null)
        {
            var progressBar = new ProgressBar { Height = 4 };
            var button = new Button
            {
                Content = (settings ?? new MetroDialogSettings()).NegativeButtonText,
                Visibility = isCancelable ? Visibility.Visible : Visibility.Collapsed
            };
            var dialog = CreateDialog(window, title, message, progressBar, button);
            var controller = new ProgressDialogController(dialog, progressBar, button);
            dialog.Show();
            return Task.FromResult(controller);
        }

        private static Window CreateDialog(Window owner, string title, string message, UIElement progress, Button button)
        {
            var content = new StackPanel { Margin = new Thickness(12) };
            content.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
            if (progress != null) content.Children.Add(progress);
            button.HorizontalAlignment = HorizontalAlignment.Right;
            button.MinWidth = 60;
            content.Children.Add(button);
            return new Window
            {
                Owner = owner,
                Title = title,
                Content = content,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
        }
    }
}
