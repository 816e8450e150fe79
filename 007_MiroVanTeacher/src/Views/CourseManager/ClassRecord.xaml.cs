/*
 * Shows class records as a paged list of fixed-height rows. The number of rows requested from the
 * view model is derived from the page height, so the list is rebuilt from scratch on each size
 * change and on each refresh-list message. A separate message carries an upload popup view model,
 * and the popup built from it replaces whatever is in the popup grid. The paging control is added
 * and bound once in the constructor; the row list itself is cleared and refilled after each
 * asynchronous load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.CustomUserControl.Panel;
using MiroVan.Teacher.CustomUserControl.Popup;
using MiroVan.Teacher.CustomUserControl;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.CourseViewModel;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.Views.CourseManager
{
    /// <summary>
    /// ClassRecord.xaml 的交互逻辑
    /// </summary>
    public partial class ClassRecord : Page
    {
        readonly ClassRecordViewModel _viewModel = new ClassRecordViewModel();
        readonly PagingControl _pagingControl = new PagingControl();

        public ClassRecord()
        {
            InitializeComponent();
            DataContext = _viewModel;
            InitPagingControls();
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.RefreshListToken, (model) =>
            {
              ClearControls();
              InitControls();
            });
      /*接受显示视频上传控件的消息*/
      MessengerHelper.MessengerRegister(this, ConfigurationHelper.TokenShowUploadPopup, (model) =>
      {
        // Messages without transmitted data are ignored, so nothing is shown.
        if (model?.TransmissionData != null)
        {
          //操作类为model,传回来的数组为ViewModel
          UpLoadPopup uploadPopup = new UpLoadPopup();
          // The transmitted data must be an UploadPopupViewModel; any other type makes this cast
          // throw.
          uploadPopup.SetDataContext((UploadPopupViewModel)model.TransmissionData);
          // Clearing first keeps at most one upload popup in the grid.
          if (PopupGrid.Children.Count > 0)
          {
            PopupGrid.Children.Clear();
          }
          PopupGrid.Children.Add(uploadPopup);//添加
        }
      });
            SizeChanged += (sender, args) =>
            {
                ClearControls();
                InitControls();
            };

		}
    /// <summary>
    /// Loads one page of records sized to the current height, then builds one 30-pixel row per
    /// record. If there are no records, a no-content message is shown instead.
    /// </summary>
    private async void InitControls()
    {
      //44为列表head部分的高度
      var maxRowCount = Convert.ToInt32(Math.Floor((ActualHeight - 44d) / 30d));
      await _viewModel.InitData(maxRowCount);
      // Cleared again after the await because a resize or message may have started another rebuild
      // meanwhile. Clearing here lets each completed load replace the grid fully instead of
      // appending to rows left by another call.
      ClearControls();
      if (_viewModel.ClassRecordPanelViewModels.Count <= 0) { UIHepler.SetNoContentToPanel(ContentGrid, "暂无课程记录信息！"); return; }
      var currIndex = 0;
      foreach (ClassRecordPanelViewModel model in _viewModel.ClassRecordPanelViewModels)
      {
        ContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Pixel) });
        ClassRecordPanel classRecordPanel = new ClassRecordPanel();
        // Each panel is placed in the row added for it, in list order.
        classRecordPanel.SetValue(Grid.RowProperty, currIndex);
        classRecordPanel.SetDataContext(model);
        ContentGrid.Children.Add(classRecordPanel);
        currIndex++;
      }

    }
    private void InitPagingControls()
    {
      CustomPagingGrid.Children.Add(_pagingControl);
      // Binds the paging control to the view model's paging state and command, so page changes go
      // through the view model.
      _pagingControl.SetDataContext(_viewModel.PagingViewModel.PagingInfo, _viewModel.PagingViewModel.PagingCommand);
    }
    private void ClearControls()
    {
      ContentGrid.ColumnDefinitions.Clear();
      ContentGrid.RowDefinitions.Clear();
      ContentGrid.Children.Clear();
    }

  }
}
