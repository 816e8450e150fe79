/*
 * Shows in-progress downloads as one 30-pixel row each, with no paging and no height-based limit.
 * The view model's Init runs once for the page's lifetime and is shared by overlapping rebuilds.
 * After that, each resize or refresh-download message only clears the grid and rebuilds rows from
 * the current list.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.CustomUserControl.Panel;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.DownLoad;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.Views.DownLoadCenter
{
    /// <summary>
    /// DownLoading.xaml 的交互逻辑
    /// </summary>
    public partial class DownLoading : Page
    {
        readonly DownLoadingViewModel _downLoadingViewModel = new DownLoadingViewModel();
        /// <summary>
        /// Set only after Init has completed without throwing; after that, later rebuilds skip
        /// loading.
        /// </summary>
        private bool _isInited;
        /// <summary>
        /// Holds the pending Init so that a resize and a message arriving together await the same
        /// call instead of starting two.
        /// </summary>
        private Task _initTask;

        public DownLoading()
        {
            InitializeComponent();
            DataContext = _downLoadingViewModel;
            SizeChanged += (sender, args) =>
            {
                ClearControls();
                InitControls();
            };
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenRefreshDownLoadPage, (model) =>
            {
                ClearControls();
                InitControls();
            });
        }

        private async void InitControls()
        {
            if (!_isInited)
            {
                if (_initTask == null) _initTask = _downLoadingViewModel.Init();
                // The finally clears the shared task even when Init throws. The flag then stays
                // false, so the next rebuild starts a fresh Init.
                try { await _initTask; } finally { _initTask = null; }
                _isInited = true;
            }
            // Cleared after loading so rows left by a rebuild that ran during the await are
            // dropped.
            ClearControls();
            
            if (_downLoadingViewModel.DownLoadingPanelViewModels.Count <= 0)
            {
                UIHepler.SetNoContentToPanel(ContentGrid, "暂无下载信息信息！"); return;
            }
            var currIndex = 0;
            foreach (DownLoadingPanelViewModel model in _downLoadingViewModel.DownLoadingPanelViewModels)
            {
                // Row height is fixed at 30 pixels, and each panel is put into the row added for
                // it.
                ContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Pixel) });
                DownLoadingPanel downLoadPanelView = new DownLoadingPanel();
                downLoadPanelView.SetValue(Grid.RowProperty, currIndex);
                downLoadPanelView.SetDataContext(model);
                ContentGrid.Children.Add(downLoadPanelView);
                currIndex++;
            }
        }

        private void ClearControls()
        {
            ContentGrid.ColumnDefinitions.Clear();
            ContentGrid.RowDefinitions.Clear();
            ContentGrid.Children.Clear();
        }

    }
}
