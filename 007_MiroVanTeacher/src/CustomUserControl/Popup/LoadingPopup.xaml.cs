/*
 * Code-behind for a loading popup with no view model of its own; once loaded it centers its inner
 * popup on the primary screen from the popup's declared size.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiroVan.Teacher.CustomUserControl.Popup
{
    /// <summary>
    /// LoadingPopup.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingPopup
    {
        public LoadingPopup()
        {
            InitializeComponent();
            // Offsets are set on Loaded so the popup's size from the XAML is already in place.
            Loaded += (sender, args) => {
                //计算Popup的位置
                ToolTipPopup.HorizontalOffset = (SystemParameters.PrimaryScreenWidth - ToolTipPopup.Width) / 2;
                ToolTipPopup.VerticalOffset = (SystemParameters.PrimaryScreenHeight - ToolTipPopup.Height) / 2;
            };
        }
    }
}
