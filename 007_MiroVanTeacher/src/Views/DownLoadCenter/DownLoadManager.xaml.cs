/*
 * Binds a new download manager view model as the data context of the page.
 */
using System.Windows;
using System.Windows.Controls;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.ViewModel.DownLoad;

namespace MiroVan.Teacher.Views.DownLoadCenter
{
  /// <summary>
  /// DownLoadManager.xaml 的交互逻辑
  /// </summary>
  public partial class DownLoadManager : Page
  {
    readonly DownLoadManagerViewModel _viewModel = new DownLoadManagerViewModel();
    public DownLoadManager()
    {
      InitializeComponent();
      DataContext = _viewModel;
    }
  }
}
