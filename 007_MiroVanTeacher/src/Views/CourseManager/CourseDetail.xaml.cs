/*
 * Sets up the course detail page, binding its view model both to the page and to the custom title
 * bar. Static members hold the three tab titles and a title bar flag, which are shared by every
 * instance.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.CourseViewModel;

namespace MiroVan.Teacher.Views.CourseManager
{
    /// <summary>
    /// CourseDetail.xaml 的交互逻辑
    /// </summary>
    public partial class CourseDetail : Page
    {
    readonly CourseDetailViewModel _courseDetailViewModel = new CourseDetailViewModel();

    /// <summary>
    /// Static, so every page instance and any other reader see the same three titles in this order.
    /// </summary>
    public static List<string> TitleBarList = new List<string> { "课程详情", "学员", "课程记录" };
    public static bool IsTitleBarTop = false;

    public CourseDetail()
        {
            InitializeComponent();
      DataContext = _courseDetailViewModel;
      CustomTitleBar.SetDataContext(_courseDetailViewModel);
    }
  }
}
