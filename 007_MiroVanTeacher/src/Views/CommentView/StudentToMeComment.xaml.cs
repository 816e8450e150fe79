/*
 * Lists students' comments on the teacher as a grid of panels whose heights depend on whether a
 * reply is allowed, with a paging control in a separate grid. The constructor binds the pager,
 * then registers handlers for refresh, view-content and reply messages. A refresh or any size
 * change clears the grid and calls InitListControls. That method derives a page size from the
 * current height, awaits the view model's load, and rebuilds the rows from the loaded panel view
 * models. Popups are rebound only when a message carries the expected view model type.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.CustomUserControl;
using MiroVan.Teacher.CustomUserControl.Panel;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.CommentManager;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.Views.CommentView
{
    public partial class StudentToMeComment
    {
        #region 字段

        /// <summary>
        /// 分页控件
        /// </summary>
        private readonly PagingControl _pagingControl = new PagingControl();

        private readonly StudentToMeCommentViewModel _studentToMeCommentViewModel = new StudentToMeCommentViewModel();
        #endregion

        #region 构造函数
        public StudentToMeComment()
        {
            InitializeComponent();
            // The pager is bound before the first load so its paging info and command come from
            // the same view model that InitData fills.
            InitPagingControls();
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.RefreshListToken, model =>
            {
                ClearControls();
                InitListControls();
            });
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenCheckCommentContent, model =>
            {
                // The type test keeps a payload of any other type from reaching the popup.
                if (model.TransmissionData is CommentContentPopupViewModel)
                {
                    CheckCommentPopup.SetDataContext(model.TransmissionData as CommentContentPopupViewModel);
                }
            });
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenReplyCommentContent, model =>
            {
                // The reply popup is rebound to each incoming ReplyCommentViewModel. Payloads of
                // other types leave it unchanged.
                if (model.TransmissionData is ReplyCommentViewModel)
                {
                    ComentReplyPopup.SetDataContext(model.TransmissionData as ReplyCommentViewModel);
                }
            });
            SizeChanged += (sender, args) =>
            {
                ClearControls();
                InitListControls();
            };
        }
        #endregion

        #region 方法

        /// <summary>
        /// 初始化列表控件
        /// </summary>
        private async void InitListControls()
        {
            // 44为title高度 130是每一个项的高度
            var pageSize = Convert.ToInt32(Math.Floor((ActualHeight - 44 - 60 - 3) / 130));
            // The page size counts 130-pixel slots below the fixed offsets: an ActualHeight of 600
            // gives floor(493 / 130) = 3. Heights below 107 give a negative value, which is passed
            // on unchanged.
            await _studentToMeCommentViewModel.InitData(pageSize);
            // Several loads can overlap when the size changes quickly. Each one clears the grid
            // after its await, so the last to complete replaces the others' rows rather than
            // appending to them.
            ClearControls();
            if (_studentToMeCommentViewModel == null || _studentToMeCommentViewModel.StudentToMeCommentPanelViewModels.Count<= 0)
            {
                UIHepler.SetNoContentToPanel(CustomContentGrid, "暂无评价信息！");
                return;
            }
            var index = 0;
            foreach (var studentToMeCommentPanelViewModel in _studentToMeCommentViewModel.StudentToMeCommentPanelViewModels)
            {
                var height = 90;
                // Comments that cannot be replied to get the taller 130-pixel row, and those that
                // can keep 90 pixels. The 130 used for the page size therefore matches only the
                // non-replyable case.
                if (!studentToMeCommentPanelViewModel.StudentToMeCommentModel.IsCanReply)
                {
                    height = 130;
                }
                CustomContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(height, GridUnitType.Pixel) });
                var commentCtrl = new StudentToMeCommentPanel();
                // The index tracks the row definitions added so far, placing each panel in its own
                // row.
                commentCtrl.SetValue(Grid.RowProperty, index);
                commentCtrl.SetDataContext(studentToMeCommentPanelViewModel);
                CustomContentGrid.Children.Add(commentCtrl);
                index++;
            }
        }

        /// <summary>
        /// 初始化分页控件
        /// </summary>
        private void InitPagingControls()
        {
            CustomPagingGrid.Children.Add(_pagingControl);
            _pagingControl.SetDataContext(_studentToMeCommentViewModel.PagingViewModel.PagingInfo,
                _studentToMeCommentViewModel.PagingViewModel.PagingCommand);
        }

        /// <summary>
        /// 页面清除
        /// </summary>
        private void ClearControls()
        {
            CustomContentGrid.ColumnDefinitions.Clear();
            CustomContentGrid.RowDefinitions.Clear();
            CustomContentGrid.Children.Clear();
        }
        #endregion

    }
}
