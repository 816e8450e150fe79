/*
 * Selectable courseware item whose grid shows a hover highlight and a checked or unchecked image.
 * Clicking toggles IsChecked. IsChecked swaps the image and copies the value into the view model
 * given by SetViewModel, if there is one. While the item is checked, hover and leave events leave
 * the background alone.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;

namespace MiroVan.Teacher.Views.NimLiveRoom.PopupPanel
{
    /// <summary>
    /// CouseWareChoosingPanel.xaml 的交互逻辑
    /// </summary>
    public partial class CouseWareChoosingPanel
    {
        private CourseWareChoosingViewModel _courseWareChoosingViewModel;

        private bool _isChecked;
        /// <summary>
        /// The setter always refreshes the image, even if the value is unchanged.
        /// </summary>
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                SetChecked(IsChecked);
                if (_courseWareChoosingViewModel!=null)
                {
                    _courseWareChoosingViewModel.IsChecked = IsChecked;
                }
            }
        }


        public CouseWareChoosingPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Uses the same highlight colour as a checked item, so hovering and being checked look the
        /// same.
        /// </summary>
        private void UIElement_OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (IsChecked)
            {
                return;
            }
            ContentGrid.Background = new SolidColorBrush() { Color = Color.FromRgb(227, 227, 231) };
        }
        /// <summary>
        /// 设置课件是否被选中
        /// </summary>
        /// <param name="isChecked"></param>
        private void SetChecked(bool isChecked)
        {
            if (isChecked)
            {
                CheckImage.Source = FindResource("NimCheckedImage") as System.Windows.Media.Imaging.BitmapImage;
                ContentGrid.Background = new SolidColorBrush() { Color = Color.FromRgb(227, 227, 231) };
            }
            else
            {
                // Unchecking only swaps the image; the highlight stays until the mouse leaves the
                // grid.
                CheckImage.Source = FindResource("NimNotCheckedImage") as System.Windows.Media.Imaging.BitmapImage;
            }
        }

        private void ContentGrid_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Goes through the property setter, so the image and the view model both follow the
            // click.
            IsChecked = !IsChecked;
        }

        private void ContentGrid_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (IsChecked)
            {
                return;
            }
            // Unchecked items return to white when the pointer leaves.
            ContentGrid.Background = Brushes.White;
        }

        public void SetViewModel(CourseWareChoosingViewModel viewModel)
        {
            // The current IsChecked value is not copied into the new view model here; it is copied
            // on the next assignment of IsChecked.
            _courseWareChoosingViewModel = viewModel;
            DataContext = viewModel;
        }
    }
}
