/*
 * Code-behind for a countdown popup. It takes its view model through SetDataContext and pins the
 * inner popup at offset zero once loaded. StartWaringAnimation flashes the border background from
 * white toward a fixed color.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MiroVan.CommonHelper;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Popup
{
    /// <summary>
    /// CountDownPopup.xaml 的交互逻辑
    /// </summary>
    public partial class CountDownPopup
    {
        public CountDownPopup()
        {
            InitializeComponent();

            Loaded += (sender, args) =>
            {
                //计算Popup的位置
                ToolTipPopup.HorizontalOffset = 0;
                ToolTipPopup.VerticalOffset = 0;
            };
        }

        public void SetDataContext(CountDownPopupViewModel viewModel)
        {
            DataContext = viewModel;
        }

        /// <summary>
        /// 开始警告动画
        /// </summary>
        public void StartWaringAnimation()
        {
            // A new brush is set on every call, so each warning restarts from opaque white; a
            // brush made in code is not frozen, so BeginAnimation can run on it.
            BorderPanel.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255)) { Opacity = 1 };

            // With no From value, each of the 3 repeats runs from white to the target over 200 ms,
            // about 600 ms in all, and the target color stays afterward.
            var animation = new ColorAnimation
            {
                To = Color.FromRgb(118, 197, 208),
                RepeatBehavior = new RepeatBehavior(3),
                Duration = new Duration(TimeSpan.FromMilliseconds(200)),
            };

            BorderPanel.Background.BeginAnimation(SolidColorBrush.ColorProperty, animation);
        }
    }

}
