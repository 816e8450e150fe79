/*
 * Shows a draggable window listing one ClassChoosingPanel per class view model and lets the user
 * confirm a choice. SetData rebuilds the list, and the confirm button counts checked panels. Only
 * when exactly one is checked does it clear the error label, hide the window and raise
 * ClickedEvent so listeners can act on the choice. The other button just hides the window without
 * raising the event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using MiroVan.Teacher.StudentView.Panel;
using MiroVan.ViewModel.StudentViewModel;

namespace MiroVan.Teacher.StudentView
{
    /// <summary>
    /// ChoosingClassWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChoosingClassWindow
    {
        public event EventHandler ClickedEvent;
        public ChoosingClassWindow()
        {
            InitializeComponent();
        }

        private void Drag_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Hides rather than closes, so the same instance and its panels can be shown again
            // later.
            Hide();
        }

        public void ShowWindow(string message)
        {
            Show();
        }

        public void SetData(List<ClassChoosingViewModel> classChoosingViewModels)
        {
            // Clearing first means a repeated SetData call replaces the list instead of appending
            // to it.
            this.ChoosingPanel.Children.Clear();
            foreach (var classChoosingViewModel in classChoosingViewModels)
            {
                var panel = new ClassChoosingPanel();
                // Whenever any panel raises CheckedHand, every panel in the list has IsChecked set
                // to false through SetAllNotChecked.
                panel.CheckedHand += (sender, args) =>
                {
                    this.SetAllNotChecked();
                };
                panel.SetViewModel(classChoosingViewModel);
                this.ChoosingPanel.Children.Add(panel);
            }
        }

        protected virtual void OnClickedEvent()
        {
            ClickedEvent?.Invoke(this, EventArgs.Empty);
        }

        private void EnsureButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Zero checked panels, or two or more, both show the error and keep the window open;
            // with two checked the count is 2, so ClickedEvent is not raised.
            if (this.GetSelectedNumber() != 1)
            {
                SetErrorInfo("有且只能选择一门课程上课！");
                return;
            }
            // Clears any earlier error so it isn't still shown the next time the window opens.
            SetErrorInfo(String.Empty);
            Hide();
            OnClickedEvent();
        }

        public void SetErrorInfo(string message)
        {
            ErrorInfo.Content = message;
        }

        public int GetSelectedNumber()
        {
            int number = 0;
            foreach (var child in ChoosingPanel.Children)
            {
                // Children that are not ClassChoosingPanel become null through the as-cast and are
                // never counted.
                var panel = child as ClassChoosingPanel;
                if (panel != null && panel.IsChecked )
                {
                    number++;
                }
            }
            return number;
        }

        public void SetAllNotChecked()
        {
            foreach (var child in ChoosingPanel.Children)
            {
                var panel = child as ClassChoosingPanel;
                if (panel != null)
                {
                    panel.IsChecked = false;
                }
            }
        }
    }
}
