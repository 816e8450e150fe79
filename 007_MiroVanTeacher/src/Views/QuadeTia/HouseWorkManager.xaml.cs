/*
 * Shows homework entries as panels in a content area with a paging control below, and makes the
 * view model the page's DataContext for its own bindings. The item count comes from the page
 * height. The list reloads on resize or on a RefreshCourseWareListToken message. A
 * RefreshCourseWareListAndPagingToken message also clears the paging area, then re-adds and
 * rebinds the same paging control so it picks up the view model's current paging info and command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.CustomUserControl;
using MiroVan.Teacher.CustomUserControl.Panel;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.QuadeTia;

namespace MiroVan.Teacher.Views.QuadeTia
{
    /// <summary>
    /// HouseWorkManager.xaml 的交互逻辑
    /// </summary>
    public partial class HouseWorkManager : Page
    {
        private readonly HomeWorkManagerViewModel _homeWorkViewModel = new HomeWorkManagerViewModel();
        private readonly PagingControl _pagingControl = new PagingControl();

        public HouseWorkManager()
        {
            InitializeComponent();

            InitPagingControls();

            DataContext = _homeWorkViewModel;

            MessengerHelper.MessengerRegister<MessengerTransmissionModel>(this, ConfigurationHelper.RefreshCourseWareListToken,
                model =>
                {
                    ClearControls();
                    InitListControls();
                });

            MessengerHelper.MessengerRegister<MessengerTransmissionModel>(this, ConfigurationHelper.RefreshCourseWareListAndPagingToken,
                model =>
                {
                    ClearControls();
                    InitListControls();
                    // The paging control must be removed before InitPagingControls adds the same
                    // instance again, since a WPF element can be the child of only one panel at a
                    // time.
                    ClearPagingControls();
                    InitPagingControls();
                });

            SizeChanged += (sender, args) =>
            {
                ClearControls();
                InitListControls();
            };
        }

        private async void InitListControls()
        {
            // Reserves 63 pixels more than the 44-pixel band: with ActualHeight 600, (600 - 107) /
            // 80 = 6.16, so 6 items.
            var count = Convert.ToInt32(Math.Floor((ActualHeight - 44 - 63) / 80));
            await _homeWorkViewModel.InitData(count);
            ClearControls();
            // Requires HomeWorkPanelViewModel to be non-null after InitData; only an empty list
            // leads to the no-content notice.
            if (_homeWorkViewModel.HomeWorkPanelViewModel.Count <= 0)
            {
                UIHepler.SetNoContentToPanel(CustomContentGrid, "暂无作业信息！");
                return;
            }
            foreach (var item in _homeWorkViewModel.HomeWorkPanelViewModel)
            {
                // Panels are appended in order with no row index; their placement is left to the
                // container's own layout.
                var itemControl = new MiroVan.Teacher.CustomUserControl.Panel.HomeWorkPanel();
                itemControl.SetDataContext(item);
                CustomContentGrid.Children.Add(itemControl);
            }
        }

        private void InitPagingControls()
        {
            CustomPagingGrid.Children.Add(_pagingControl);
            _pagingControl.SetDataContext(_homeWorkViewModel.PagingViewModel.PagingInfo, _homeWorkViewModel.PagingViewModel.PagingCommand);
        }

        private void ClearControls()
        {
            CustomContentGrid.Children.Clear();
        }

        private void ClearPagingControls()
        {
            CustomPagingGrid.ColumnDefinitions.Clear();
            CustomPagingGrid.RowDefinitions.Clear();
            CustomPagingGrid.Children.Clear();
        }
    }
}
