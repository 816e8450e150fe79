/*
 * Lists downloaded items as fixed-height rows sized to fit the page, with a paging control under
 * them. The rows are rebuilt on each resize and on the refresh-list message. A second message also
 * tears down and re-adds the paging control, rebinding it to the view model's current paging info
 * and command. Each rebuild awaits the view model's load for the computed row count, then clears
 * the grid and adds one panel per item, or a no-content message when the list is empty.
 */
using System.Windows;
using System.Windows.Controls;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.CustomUserControl.Panel;
using MiroVan.Teacher.CustomUserControl;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.DownLoad;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.Views.DownLoadCenter
{
  /// <summary>
  /// DownLoaded.xaml 的交互逻辑
  /// </summary>
  public partial class DownLoaded : Page
  {
    readonly DownLoadedViewModel _viewModel = new DownLoadedViewModel();
    readonly PagingControl _pagingControl = new PagingControl();

    public DownLoaded()
    {
      InitializeComponent();
      DataContext = _viewModel;
      InitPagingControls();
      MessengerHelper.MessengerRegister(this, ConfigurationHelper.RefreshListToken, (model) =>
      {
        ClearControls();
        InitControls();
      });
            MessengerHelper.MessengerRegister(this, ConfigurationHelper.RefreshCourseWareListAndPagingToken, (model) =>
            {
                ClearControls();
                InitControls();
                // Clearing the paging grid detaches the single paging control instance, which
                // InitPagingControls then adds back and rebinds.
                ClearPagingControls();
                InitPagingControls();
            });
            SizeChanged += (sender, args) =>
      {
        ClearControls();
        InitControls();
      };
    }

    private async void InitControls()
    {
      // Subtracts 90 and 44 pixels of non-row area before dividing by the row height: with
      // ActualHeight 434, (434 − 90 − 44) / 30 = 10 rows.
      var maxRowCount = System.Convert.ToInt32(System.Math.Floor((ActualHeight - 90d - 44d) / 30d));
      await _viewModel.Init(maxRowCount);
      // Cleared after the await so a load that finishes after another rebuild still leaves only
      // its own rows in the grid.
      ClearControls();
      if (_viewModel.DownLoadingPanelViewModels.Count <= 0)
      {
        UIHepler.SetNoContentToPanel(ContentGrid, "暂无下载信息！");
        return;
      }
      var currIndex = 0;
      foreach (DownLoadedPanelViewModel model in _viewModel.DownLoadingPanelViewModels)
      { ContentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30, GridUnitType.Pixel) }); var downLoadPanelView = new DownLoadedPanel();
        // Each panel goes into the row just added for it, in list order.
        downLoadPanelView.SetValue(Grid.RowProperty, currIndex);
        downLoadPanelView.SetDataContext(model);
        ContentGrid.Children.Add(downLoadPanelView);
        currIndex++;
      }
    }

    private void InitPagingControls()
    {
      PagingGrid.Children.Add(_pagingControl);
      _pagingControl.SetDataContext(_viewModel.PagingViewModel.PagingInfo, _viewModel.PagingViewModel.PagingCommand);
    }

    private void ClearPagingControls()
    {
      PagingGrid.ColumnDefinitions.Clear();
      PagingGrid.RowDefinitions.Clear();
      PagingGrid.Children.Clear();
    }

    private void ClearControls()
    {
      ContentGrid.ColumnDefinitions.Clear();
      ContentGrid.RowDefinitions.Clear();
      ContentGrid.Children.Clear();
    }

  }
}
