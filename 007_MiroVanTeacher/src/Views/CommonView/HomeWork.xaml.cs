/*
 * Lists homework panels beneath a paging control, with the number of items requested derived from
 * the page height. The paging control is placed and bound once in the constructor. The list is
 * cleared and reloaded whenever a message arrives on RefreshCourseWareListToken or the page size
 * changes. Each load asks HomeWorkViewModel for that many items, then lays them out one per fixed
 * 80-pixel grid row, or shows a no-content notice if the list is null or empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.ViewModel.CommonView;
using MiroVan.ViewModel.UserControl;
using MiroVan.Teacher.CustomUserControl;
using MiroVan.Teacher.CustomUserControl.Panel;
using MiroVan.Teacher.Hepler;
using MiroVan.Model;

namespace MiroVan.Teacher.Views.CommonView
{
    /// <summary>
    /// HomeWork.xaml 的交互逻辑
    /// </summary>
    public partial class HomeWork : Page
    {
        private readonly HomeWorkViewModel _homeWorkViewModel = new HomeWorkViewModel();
        private readonly PagingControl _pagingControl = new PagingControl();

        public HomeWork()
        {
            InitializeComponent();

            InitPagingControls();

            MessengerHelper.MessengerRegister<MessengerTransmissionModel>(this, ConfigurationHelper.RefreshCourseWareListToken,
              model =>
              {
                  ClearControls();
                  InitListControls();
              });

            SizeChanged += (sender, args) =>
            {
                ClearControls();
                InitListControls();
            };
        }

        private async void InitListControls()
        {
            // For a 700-pixel page: (700 - 44) / 80 = 8.2, floored to 8 items.
            var count = Convert.ToInt32(Math.Floor((ActualHeight - 44) / 80));
            await _homeWorkViewModel.InitData(count);
            // Clearing after the await drops anything a concurrent load drew while this one
            // waited.
            ClearControls();
            if (_homeWorkViewModel.HomeWorkPanelViewModel == null || _homeWorkViewModel.HomeWorkPanelViewModel.Count <= 0)
            {
                UIHepler.SetNoContentToPanel(CustomContentGrid, "暂无作业信息！");
                return;
            }
            var index = 0;
            foreach (var item in _homeWorkViewModel.HomeWorkPanelViewModel)
            {
                CustomContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80, GridUnitType.Pixel) });
                var itemControl = new MiroVan.Teacher.CustomUserControl.Panel.HomeWorkPanel();
                // index ties each panel to the row just added for it.
                itemControl.SetValue(Grid.RowProperty, index);
                itemControl.SetDataContext(item);
                CustomContentGrid.Children.Add(itemControl);
                index++;
            }
        }

        private void InitPagingControls()
        {
            CustomPagingGrid.Children.Add(_pagingControl);

            _pagingControl.SetDataContext(_homeWorkViewModel.PagingViewModel.PagingInfo, _homeWorkViewModel.PagingViewModel.PagingCommand);
        }

        private void ClearControls()
        {
            CustomContentGrid.ColumnDefinitions.Clear();
            CustomContentGrid.RowDefinitions.Clear();
            CustomContentGrid.Children.Clear();
        }
    }
}
