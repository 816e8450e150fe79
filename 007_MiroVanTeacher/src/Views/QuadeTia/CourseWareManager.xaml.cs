/*
 * Courseware list page that shows as many 80-pixel course panels as fit its height, with a paging
 * control below them. The list is rebuilt whenever the page resizes or a refresh message arrives.
 * The paging control is also rebuilt when a refresh message asks for paging.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.FileOperator;
using MiroVan.Teacher.CustomUserControl;
using MiroVan.Teacher.CustomUserControl.Panel;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.QuadeTia;

namespace MiroVan.Teacher.Views.QuadeTia
{
    /// <summary>
    /// CourseWareManager.xaml 的交互逻辑
    /// </summary>
    public partial class CourseWareManager : Page
    {
        /// <summary>
        /// viewmodel
        /// </summary>
        private readonly CourseWareManagerViewModel _courseWareViewModel = new CourseWareManagerViewModel();

        /// <summary>
        /// 翻页控件
        /// </summary>
        private readonly PagingControl _pagingControl = new PagingControl();

        /// <summary>
        /// 构造函数
        /// </summary>
        public CourseWareManager()
        {
            InitializeComponent();

            // The paging control binds straight to the view model field, so it does not need
            // DataContext to be set first.
            InitPagingControls();

            this.DataContext = _courseWareViewModel;

            // Each rebuild clears the grid before adding to it, because InitListControls only
            // appends rows and children.
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.RefreshCourseWareListToken, model =>
            {
                ClearControls();
                InitListControls();
            });

            MessengerHelper.MessengerRegister(this, ConfigurationHelper.RefreshCourseWareListAndPagingToken, model =>
            {
                ClearControls();
                InitListControls();
                // The single reused PagingControl must be removed before it is added again, since
                // an element can't be added to Children twice.
                ClearPagingControls();
                InitPagingControls();
            });

            // The first layout also raises SizeChanged, so this handler is also what fills the
            // list the first time.
            this.SizeChanged += (sender, args) =>
            {
                ClearControls();
                InitListControls();
            };
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private async void InitListControls()
        {
            // Subtracts the 44 and 60 pixel rows and the 3 pixel top margin, then divides by the
            // 80 pixel panel height. For example, a height of 600 gives floor(493 / 80) = 6.
            // Heights below 187 give zero or a negative count.
            var itemCount = Convert.ToInt32(System.Math.Floor((this.ActualHeight - 44 - 60 - 3) / 80));
            await _courseWareViewModel.InitData(itemCount);
            ClearControls();
            // An empty result puts a no-content message in the grid in place of panels.
            if (_courseWareViewModel.CourseWarePanelViewModels.Count <= 0)
            {
                UIHepler.SetNoContentToPanel(CustomContentGrid, "暂无课件信息！");
                return;
            }

            var i = 0;
            foreach (var panelViewModel in _courseWareViewModel.CourseWarePanelViewModels)
            {
                // Each panel gets its own fixed 80 pixel row at index i, which matches the divisor
                // used for itemCount.
                CustomContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80, GridUnitType.Pixel) });
                var coursePanel = new CourseWarePanel();
                coursePanel.SetValue(Grid.RowProperty, i);
                coursePanel.SetDataContext(panelViewModel);
                CustomContentGrid.Children.Add(coursePanel);
                i++;
            }
        }

        /// <summary>
        /// 初始化翻页控件
        /// </summary>
        private void InitPagingControls()
        {
            CustomPagingGrid.Children.Add(_pagingControl);
            _pagingControl.SetDataContext(_courseWareViewModel.PagingViewModel.PagingInfo,
                _courseWareViewModel.PagingViewModel.PagingCommand);
        }

        /// <summary>
        /// 清楚翻页控件
        /// </summary>
        private void ClearPagingControls()
        {
            CustomPagingGrid.ColumnDefinitions.Clear();
            CustomPagingGrid.RowDefinitions.Clear();
            CustomPagingGrid.Children.Clear();
        }

        /// <summary>
        /// 清空控件
        /// </summary>
        private void ClearControls()
        {
            CustomContentGrid.ColumnDefinitions.Clear();
            CustomContentGrid.RowDefinitions.Clear();
            CustomContentGrid.Children.Clear();
        }
    }
}
