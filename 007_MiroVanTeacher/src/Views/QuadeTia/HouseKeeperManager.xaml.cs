/*
 * Manager page whose view model serves both as the page's DataContext and, through SetDataContext,
 * as the title bar's data context.
 */
using System.Windows;
using System.Windows.Controls;
using MiroVan.Teacher.Views.QuadeTia;
using MiroVan.ViewModel.QuadeTia;

namespace MiroVan.Teacher.Views.QuadeTia
{
    /// <summary>
    /// HouseKeeperManager.xaml 的交互逻辑
    /// </summary>
    public partial class HouseKeeperManager : Page
    {
        /// <summary>
        /// Static, so every page instance shares these two labels and the IsTitleBarTop flag below.
        /// </summary>
        public static System.Collections.Generic.List<string> TitleBarList =
            new System.Collections.Generic.List<string> {"课件管理", "作业管理"};

        public static bool IsTitleBarTop = true;

        private readonly HouseKeeperManagerViewModel _houseKeeperManagerViewModel =
            new HouseKeeperManagerViewModel();

        public HouseKeeperManager()
        {
            InitializeComponent();

            this.DataContext = _houseKeeperManagerViewModel;

            // Hands the same view model instance to the title bar, so the page and the bar work
            // from one state.
            CustomTitleBar.SetDataContext(_houseKeeperManagerViewModel);
        }
    }
}
