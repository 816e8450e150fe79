/*
 * Runs a reusable popup where the teacher writes a comment, sets homework or picks courseware for
 * students supplied by the view model. ShowWindow reloads the student list, fills up to three
 * student buttons and shows the window. Three toggle buttons act as tabs that swap the visible
 * panel. Each student toggle writes its checked state back to the matching view model entry, found
 * through a key stored in the button's Name.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;

namespace MiroVan.Teacher.Views.NimLiveRoom.PopupPanel
{
    /// <summary>
    /// CommentCoursewareHomeWork.xaml 的交互逻辑
    /// </summary>
    public partial class CommentCoursewareHomeWork : Window
    {
        /// <summary>
        /// One view model is shared by the window and, through its FileUploadingPanelViewModels
        /// entries, by the two upload panels.
        /// </summary>
        private readonly CommentCourseWareHomeWorkViewModel _viewModel = new CommentCourseWareHomeWorkViewModel();
        public CommentCoursewareHomeWork()
        {
            InitializeComponent();
            DataContext = _viewModel;

            // Each upload panel gets the entry whose ButtonName equals the given literal. First
            // throws InvalidOperationException if no entry matches, so the view model must provide
            // both entries.
            HomeWordUpload.DataContext = _viewModel.FileUploadingPanelViewModels.First(s => s.ButtonName.Equals("作业"));
            CourseWareUploadPanel.DataContext = _viewModel.FileUploadingPanelViewModels.First(s => s.ButtonName.Equals("课件"));

            // Closing is cancelled and the window is only hidden, so the same instance and its
            // view model state survive until the next ShowWindow call.
            Closing += (sender, args) =>
            {
                Hide();
                args.Cancel = true;
            };
        }

        /// <summary>
        /// DragMove moves the window while the left button is held on the element this handler is
        /// attached to.
        /// </summary>
        private void Drag_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Call this instead of Show so the student buttons are hidden and reloaded from
        /// InitStudentInfo before the window appears.
        /// </summary>
        public void ShowWindow()
        {
            SetAllStudentToggleButtonHide();
            _viewModel.InitStudentInfo();
            CommentContentTextBlock.Focus();
            if (_viewModel.CommentUserPanel.Count <= 0)
            {
                NoInfoLabel.Visibility = Visibility.Visible;
            }
            else
            {
                NoInfoLabel.Visibility = Visibility.Hidden;
                #region 暂用于填充界面
                // With more than three students the window opens with all three buttons still
                // hidden, because only three button slots exist.
                if (_viewModel.CommentUserPanel.Count > 3) { Show(); return; }
                var index = 0;
                foreach (var item in _viewModel.CommentUserPanel)
                {
                    switch (index)
                    {
                        case 0:
                            Student1.Content = item.UserName;
                            // The Name carries the user id, so UserId 42 gives key_42, which
                            // Student_OnClick uses to find this user again.
                            Student1.Name = $"key_{item.UserId}";
                            Student1.Visibility = Visibility.Visible;
                            break;
                        case 1:
                            Student2.Content = item.UserName;
                            Student2.Name = $"key_{item.UserId}";
                            Student2.Visibility = Visibility.Visible;
                            break;
                        case 2:
                            Student3.Content = item.UserName;
                            Student3.Name = $"key_{item.UserId}";
                            Student3.Visibility = Visibility.Visible;
                            break;
                    }
                    index++;
                }
                #endregion
            }
            Show();
        }

        private void SetAllStudentToggleButtonHide()
        {
            Student1.Visibility = Visibility.Hidden;
            Student2.Visibility = Visibility.Hidden;
            Student3.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Every tab is unchecked and every panel collapsed first, then the clicked tab is
        /// re-checked. This way clicking the active tab never leaves it unchecked, and only one
        /// panel shows.
        /// </summary>
        private void ToggleButton_OnClick(object sender, RoutedEventArgs e)
        {
            if(!(sender is ToggleButton obj)) return;
            SetAllToggleButtonUnChecked();
            SetAllPanelCollapsed();
            obj.IsChecked = true;
            // Clears any error text left over from the previous tab.
            _viewModel.ErrorInfo = string.Empty;
            switch (obj.Name)
            {
                case "CommentToggleButton":
                    CommentPanel.Visibility = Visibility.Visible;
                    CommentContentTextBlock.Focus();
                    break;
                case "HomeWorkToggleButton":
                    HomeWorkPanel.Visibility = Visibility.Visible;
                    HomeWorkDecribeTextBlock.Focus();
                    break;
                case "CourseWareToggleButton":
                    CourseWarePanel.Visibility = Visibility.Visible;
                    SetCourseWarePanelInfo();
                    break;
            }
        }

        /// <summary>
        /// Appends one CouseWareChoosingPanel to ChoosingPanel for each view model returned by
        /// GetAddedCourseWareChoosingViewModel.
        /// </summary>
        private void SetCourseWarePanelInfo()
        {
            var temp = _viewModel.GetAddedCourseWareChoosingViewModel();
            foreach (var item in temp)
            {
                var panel = new CouseWareChoosingPanel();
                panel.SetViewModel(item);
                ChoosingPanel.Children.Add(panel);
            }
        }

        private void SetAllToggleButtonUnChecked()
        {
            CommentToggleButton.IsChecked = false;
            HomeWorkToggleButton.IsChecked = false;
            CourseWareToggleButton.IsChecked = false;
        }

        private void SetAllPanelCollapsed()
        {
            CourseWarePanel.Visibility = Visibility.Collapsed;
            CommentPanel.Visibility = Visibility.Collapsed;
            HomeWorkPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Copies a student button's check state onto the CommentUserPanel entry whose key_{UserId}
        /// equals the button Name. Buttons with no matching entry are ignored.
        /// </summary>
        private void Student_OnClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is ToggleButton obj)) return;
            var temp = _viewModel.CommentUserPanel.FirstOrDefault(s => $"key_{s.UserId}".Equals(obj.Name));
            if (temp == null) return;
            // IsChecked is a nullable bool, and an indeterminate (null) state leaves the entry
            // unchanged.
            if (obj.IsChecked != null)
            {
                temp.IsChecked = (bool) (obj.IsChecked);
            }
        }


    }
}
