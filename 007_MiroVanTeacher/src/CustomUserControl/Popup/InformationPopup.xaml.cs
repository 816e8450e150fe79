/*
 * Code-behind for an information popup that takes its view model through SetDataContext and, once
 * loaded, centers its inner popup on the primary screen.
 */
using System.Windows;
using System.Windows.Controls;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Popup
{
    /// <summary>
    /// InformationPopup.xaml 的交互逻辑
    /// </summary>
    public partial class InformationPopup
    {
        public InformationPopup()
        {
            this.InitializeComponent();

            this.Loaded += (sender, args) =>
            {
                //计算Popup的位置
                ToolTipPopup.HorizontalOffset = (SystemParameters.PrimaryScreenWidth - ToolTipPopup.Width) / 2;
                ToolTipPopup.VerticalOffset = (SystemParameters.PrimaryScreenHeight - ToolTipPopup.Height)/2;
            };
        }

        public void SetDataContext(InformationPopupViewModel informationPopupViewModel)
        {
            this.DataContext = informationPopupViewModel;
        }
    }

}
