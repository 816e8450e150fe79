/*
 * Shows the teacher's students as a grid of 62-pixel panels, with a paging control in a separate
 * grid and a separate grid for a comment popup. The page's binding context and the pager both use
 * one StudentManagerViewModel. A size change or refresh message clears the list and awaits
 * InitControls. InitControls computes how many rows fit, loads that page, and rebuilds the grid,
 * or shows a no-content message when nothing comes back. A popup message swaps in a new
 * CommentPopup bound to the message payload, so the popup grid holds at most one popup.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.CustomUserControl;
using MiroVan.Teacher.CustomUserControl.Panel;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.CommonView;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.Views.CommonView
{
    public partial class StudentManager : Page
    {
        #region 字段
        /// <summary>
        /// 分页控件
        /// </summary>
        private readonly PagingControl _pagingControl = new PagingControl();

        private readonly StudentManagerViewModel _managerViewModel = new StudentManagerViewModel();
        #endregion

        #region 构造函数
        public StudentManager()
        {
            InitializeComponent();
            // The page-level binding context is set before the pager is bound, so both read from
            // the same instance from the start.
            DataContext = _managerViewModel;
            InitPagingControls();
            SizeChanged += OnSizeChanged;
            // The handler awaits InitControls, so the reload runs to completion inside the
            // handler's async flow.
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.RefreshListToken, async model =>
            {
                ClearControls();
                await InitControls();
            });
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenStudentCommentPopup, model =>
            {
                // A null message is ignored and the current popup stays as it is.
                if (model != null)
                {
                    // An existing popup and any layout definitions are removed first, so showing a
                    // new popup replaces the old one instead of stacking on it.
                    if (PopupGrid.Children.Count >= 1)
                    {
                        PopupGrid.ColumnDefinitions.Clear();
                        PopupGrid.RowDefinitions.Clear();
                        PopupGrid.Children.Clear();
                    }
                    // 这个控件要放在外面的布局上
                    var commentPopup = new CommentPopup {DataContext = model.TransmissionData};
                    PopupGrid.Children.Add(commentPopup);
                }
            });
        }
        #endregion

        #region 事件
        /// <summary>
        /// 页面改变时，重新绘制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="sizeChangedEventArgs"></param>
        private async void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            // OnSizeChanged and the refresh handler both clear first, and InitControls clears
            // again after loading.
            ClearControls();
            await InitControls();
        }
        #endregion

        #region 方法
        /// <summary>
        /// 绘制控件
        /// </summary>
        private async Task InitControls()
        {
            // 采用28为标题栏高度 44为title高度
            var pageSize = Convert.ToInt32(Math.Floor((ActualHeight - 28 - 44) / 62));
            // Each row is 62 pixels: an ActualHeight of 600 gives floor((600 - 72) / 62) = 8
            // students per page. A height under 72 makes the page size negative, and it is passed
            // to InitData unchanged.
            await _managerViewModel.InitData(pageSize);
            // Clearing after the await means that when several loads overlap, the last to finish
            // alone fills the grid.
            ClearControls();
            // Both a null list and an empty list show the no-content message and add no rows.
            if (_managerViewModel.StudentPanelItems == null || _managerViewModel.StudentPanelItems.Count <= 0)
            {
                UIHepler.SetNoContentToPanel(ContentGrid, "暂无学员信息！");
                return;
            }
            var index = 0;
            foreach (var studentModel in _managerViewModel.StudentPanelItems)
            {
                ContentGrid.RowDefinitions.Add(new RowDefinition {Height = new GridLength(62, GridUnitType.Pixel)});
                var studentCtrl = new StudentPanel();
                // The index matches the row definition added just above, giving each student panel
                // its own row.
                studentCtrl.SetValue(Grid.RowProperty, index);
                studentCtrl.SetDataContext(studentModel);
                ContentGrid.Children.Add(studentCtrl);
                index++;
            }
        }

        /// <summary>
        /// 初始化分页控件
        /// </summary>
        private void InitPagingControls()
        {
            CustomPagingGrid.Children.Add(_pagingControl);
            _pagingControl.SetDataContext(_managerViewModel.PagingViewModel.PagingInfo,
                _managerViewModel.PagingViewModel.PagingCommand);
        }

        /// <summary>
        /// 页面清除
        /// </summary>
        private void ClearControls()
        {
            ContentGrid.ColumnDefinitions.Clear();
            ContentGrid.RowDefinitions.Clear();
            ContentGrid.Children.Clear();
        }
        #endregion
    }
}
