/*
 * Shows the course management page and hands one CourseManagerViewModel to both the page and its
 * custom title bar, so switching the status tab acts on the same data the page binds.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using MiroVan.ViewModel.CourseViewModel;

namespace MiroVan.Teacher.Views.CourseManager
{
    /// <summary>
    /// MainCoursePage.xaml 的交互逻辑：课程管理首页，标题栏切换课程状态，框架显示CoursePanelList
    /// </summary>
    public partial class MainCoursePage : Page
    {
        readonly CourseManagerViewModel _courseManagerViewModel = new CourseManagerViewModel();

        /// <summary>
        /// Static, so the three status labels are shared by every instance of the page.
        /// </summary>
        public static List<string> TitleBarList = new List<string> { "上课中", "待上课", "已完成" };
        public static bool IsTitleBarTop = true;

        public MainCoursePage()
        {
            InitializeComponent();
            DataContext = _courseManagerViewModel;
            CustomTitleBar.SetDataContext(_courseManagerViewModel);
        }
    }
}
