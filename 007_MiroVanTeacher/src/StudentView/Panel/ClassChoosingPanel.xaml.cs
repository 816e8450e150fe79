/*
 * A selectable row that flips between checked and unchecked on a mouse press, swapping its check
 * image and background colour and copying the state to its ClassChoosingViewModel. Hovering turns
 * the background grey and leaving restores white, but both are skipped while the row is checked,
 * so the checked grey stays. CheckedHand fires only when an unchecked row is pressed. SetViewModel
 * should run before IsChecked is set, or that earlier state never reaches the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MiroVan.ViewModel.StudentViewModel;

namespace MiroVan.Teacher.StudentView.Panel
{
    /// <summary>
    /// ClassChoosingPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ClassChoosingPanel : UserControl
    {
        private ClassChoosingViewModel _classChoosingViewModel;
        private bool _isChecked;

        public ClassChoosingPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised before the state flips, so handlers still read IsChecked as false.
        /// </summary>
        public event EventHandler CheckedHand;

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                // The visuals and the view model are updated on every assignment, even when the
                // value is unchanged.
                _isChecked = value;
                SetChecked(IsChecked);
                if (_classChoosingViewModel != null)
                {
                    _classChoosingViewModel.IsChecked = IsChecked;
                }
            }
        }

        private void UIElement_OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (IsChecked)
            {
                return;
            }
            ContentGrid.Background = new SolidColorBrush
            {
                Color = Color.FromRgb(227, 227, 231)
            };
        }

        private void SetChecked(bool isChecked)
        {
            if (isChecked)
            {
                CheckImage.Source = FindResource("NimCheckedImage") as System.Windows.Media.Imaging.BitmapImage;
                ContentGrid.Background = new SolidColorBrush
                {
                    Color = Color.FromRgb(227, 227, 231)
                };
                return;
            }
            CheckImage.Source = FindResource("NimNotCheckedImage") as System.Windows.Media.Imaging.BitmapImage;
            ContentGrid.Background = Brushes.White;
        }

        private void ContentGrid_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsChecked)
            {
                OnCheckedHand();
            }
            IsChecked = !IsChecked;
        }

        private void ContentGrid_OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (IsChecked)
            {
                return;
            }
            ContentGrid.Background = Brushes.White;
        }

        /// <summary>
        /// Does not read the view model's own IsChecked; the panel pushes its state to the view
        /// model only on the next assignment.
        /// </summary>
        public void SetViewModel(ClassChoosingViewModel viewModel)
        {
            _classChoosingViewModel = viewModel;
            DataContext = viewModel;
        }

        protected virtual void OnCheckedHand()
        {
            CheckedHand?.Invoke(this, EventArgs.Empty);
        }
    }
}
