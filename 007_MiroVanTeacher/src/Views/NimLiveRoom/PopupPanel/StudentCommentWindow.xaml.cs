/*
 * Window for rating a student with a star control. The stars are rebuilt on Loaded, and the chosen
 * count is written into the view model's Star through the control's event. The button only hides
 * the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MiroVan.Teacher.CustomUserControl;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;

namespace MiroVan.Teacher.Views.NimLiveRoom.PopupPanel
{
    /// <summary>
    /// StudentCommentWindow.xaml 的交互逻辑
    /// </summary>
    public partial class StudentCommentWindow : Window
    {
        /// <summary>
        /// Created with the window and set as DataContext in the constructor.
        /// </summary>
        private StudentCommentViewModel _viewModel = new StudentCommentViewModel();

        public StudentCommentWindow()
        {
            InitializeComponent();
            DataContext = _viewModel;

            Loaded += (sender, args) =>
            {
                InitStar();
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

        private void InitStar()
        {
            // Clearing first leaves only one star control if InitStar runs again.
            StarPanel.Children.Clear();
            var startControl = new Star(true, 1, false);
            // Star starts at 1, so it holds 1 until the user picks another value.
            _viewModel.Star = 1;
            startControl.ChoosedStartEvent += StarOnChoosedStartEvent;
            StarPanel.Children.Add(startControl);
        }

        private void StarOnChoosedStartEvent(object sender, int i)
        {
            // The star count carried by the event replaces the view model's Star.
            _viewModel.Star = i;
        }

        private void StarPanel_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
