/*
 * A WPF page that shows courses as a grid of cards sized to the page. Each resize, and each
 * refresh-course-list message, clears the grid's rows, columns and children and rebuilds them. The
 * available space sets how many cards fit, that count becomes the view model's page size, and the
 * view model's course list is then placed into cells with gap rows and columns between them. The
 * paging control shares the view model's paging info and command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.CustomUserControl;
using MiroVan.Teacher.CustomUserControl.Panel;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.CourseViewModel;

namespace MiroVan.Teacher.Views.CourseManager
{
    /// <summary>
    /// CoursePanelList.xaml 的交互逻辑
    /// </summary>
    public partial class CoursePanelList : Page
    {
        CoursePanelListViewModel _coursePanelListViewModel;
        PagingControl _pagingControl = new PagingControl();
        /// <summary>
        /// Raised by each rebuild, so that a rebuild resuming after its await can tell whether a
        /// newer one has started since.
        /// </summary>
        int _initVersion;
        public CoursePanelList()
        {
            InitializeComponent();
            _coursePanelListViewModel = new CoursePanelListViewModel();
            CustomPagingGrid.Children.Add(_pagingControl);
            _pagingControl.SetDataContext(_coursePanelListViewModel.PagingInfo, _coursePanelListViewModel.PagingCommand);
            SizeChanged += (sender, args) =>
            {
                CustomContentGrid.ColumnDefinitions.Clear();
                CustomContentGrid.RowDefinitions.Clear();
                CustomContentGrid.Children.Clear();
                InitCustomControl();
            };
            this.MessengerRegister(ConfigurationHelper.RefreshCourseListToken, (MessengerTransmissionModel model) =>
            {
                CustomContentGrid.ColumnDefinitions.Clear();
                CustomContentGrid.RowDefinitions.Clear();
                CustomContentGrid.Children.Clear();
                InitCustomControl();
            });
        }

        private async void InitCustomControl()
        {

            // Four cards per row, or five once the page is at least 995 wide.
            int lineMaxNum = 4;
            double gapWidth = 2.12;
            double gapHeight = 1.3;

            if (ActualWidth >= 995)
            {
                lineMaxNum = 5;
            }
            // Worked example: ActualHeight 800 gives a gap of 1.3/100*800 = 10.4, so
            // (800-44)/240.4 = 3.14, floored to 3 rows, making a page size of 12 (or 15 with five
            // columns).
            int rowMaxNum = Convert.ToInt32(Math.Floor((ActualHeight - 44) / (230 + gapHeight / 100 * ActualHeight)));
            int pageSize = rowMaxNum * lineMaxNum;
            int version = ++_initVersion;
            await _coursePanelListViewModel.SetCurrentPageSize(pageSize);
            // Another rebuild started during the await. Stopping here keeps two rebuilds from both
            // adding rows, columns and cards to the same grid.
            if (version != _initVersion)
            {
                return;
            }
            if (_coursePanelListViewModel.CouseList == null || _coursePanelListViewModel.CouseList.Count <= 0)
            {
                CustomContentGrid.SetNoContentToPanel("暂无课程信息！");
                return;
            }

            // A leading gap row comes first, then card rows separated by gap rows. Card rows
            // therefore sit at odd indices and card columns at even ones.
            this.CustomContentGrid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = new GridLength(gapHeight, GridUnitType.Star) });
            for (int i = 0; i < rowMaxNum; i++)
            {
                this.CustomContentGrid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = new GridLength(48.7, GridUnitType.Star) });
                if (i != rowMaxNum - 1)
                {
                    this.CustomContentGrid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = new GridLength(gapWidth, GridUnitType.Star) });
                }
            }
            for (int i = 0; i < lineMaxNum; i++)
            {
                this.CustomContentGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new GridLength(24, GridUnitType.Star) });
                if (i != lineMaxNum - 1)
                {
                    this.CustomContentGrid.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition() { Width = new GridLength(gapHeight, GridUnitType.Star) });
                }
            }

            for (int i = 0; i < _coursePanelListViewModel.CouseList.Count; i++)
            {
                // Example with four columns: item 6 goes to row (6/4)*2+1 = 3 and column (6%4)*2 =
                // 4.
                int rowIndex = (i / lineMaxNum) * 2 + 1;
                int lineIndex = (i % lineMaxNum) * 2;
                CoursePanel coursePanel = new CoursePanel { ListItem = _coursePanelListViewModel.CouseList[i] };
                coursePanel.SetValue(Grid.RowProperty, rowIndex);
                coursePanel.SetValue(Grid.ColumnProperty, lineIndex);
                // Every card's item is given the same view-model click command.
                coursePanel.ListItem.ClickCommand = _coursePanelListViewModel.ClickCommand;
                this.CustomContentGrid.Children.Add(coursePanel);
            }
        }
    }
}
