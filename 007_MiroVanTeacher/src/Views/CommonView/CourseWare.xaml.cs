/*
 * Shows one page of courseware panels sized to the page height, with a paging control bound to the
 * view model's paging info and command. The paging control is placed and bound once in the
 * constructor. The list is rebuilt whenever a message arrives on RefreshCourseWareListToken or the
 * page is resized. Each rebuild asks the view model for as many items as fit in 80-pixel rows
 * below a 44-pixel band, then fills the grid with one panel per item, or with a no-content notice
 * when nothing comes back.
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
    /// CourseWare.xaml 的交互逻辑
    /// </summary>
    public partial class CourseWare : Page
    {
        private readonly CourseWareViewModel _courseWareViewModel = new CourseWareViewModel();
        private readonly PagingControl _pagingControl = new PagingControl();

        public CourseWare()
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
            // Rows that fit: with ActualHeight 500, (500 - 44) / 80 = 5.7, floored to 5. Below 44
            // pixels the result goes negative, e.g. ActualHeight 0 gives -1.
            var count = Convert.ToInt32(Math.Floor((ActualHeight - 44) / 80));
            await _courseWareViewModel.InitData(count);
            // Cleared again after the await because repeated resizes can start overlapping loads;
            // whichever finishes last redraws from an empty grid.
            ClearControls();
            if (_courseWareViewModel.CourseWarePanelViewModels == null || _courseWareViewModel.CourseWarePanelViewModels.Count <= 0)
            {
                UIHepler.SetNoContentToPanel(CustomContentGrid, "暂无课件信息！");
                return;
            }
            var index = 0;
            foreach (var item in _courseWareViewModel.CourseWarePanelViewModels)
            {
                // Fixed 80-pixel row, the same height used to compute count.
                CustomContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80, GridUnitType.Pixel) });
                var itemControl = new MiroVan.Teacher.CustomUserControl.Panel.CourseWarePanel();
                itemControl.SetValue(Grid.RowProperty, index);
                itemControl.SetDataContext(item);
                CustomContentGrid.Children.Add(itemControl);
                index++;
            }
        }

        private void InitPagingControls()
        {
            CustomPagingGrid.Children.Add(_pagingControl);
            _pagingControl.SetDataContext(_courseWareViewModel.PagingViewModel.PagingInfo, _courseWareViewModel.PagingViewModel.PagingCommand);
        }

        private void ClearControls()
        {
            CustomContentGrid.ColumnDefinitions.Clear();
            CustomContentGrid.RowDefinitions.Clear();
            CustomContentGrid.Children.Clear();
        }
    }
}
