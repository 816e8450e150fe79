/*
 * Creates the course information view model and binds it as the page's data context.
 */
using System.Windows;
using System.Windows.Controls;
using MiroVan.Teacher.Hepler;
using MiroVan.ViewModel.CourseViewModel;

namespace MiroVan.Teacher.Views.CourseManager
{
    /// <summary>
    /// CourseDetailInfomation.xaml 的交互逻辑
    /// </summary>
    public partial class CourseDetailInfomation : Page
    {
        readonly CourseDetailInfomationViewModel _viewModel = new CourseDetailInfomationViewModel();

        public CourseDetailInfomation()
        {
            InitializeComponent();
            DataContext = _viewModel;
        }
    }
}
