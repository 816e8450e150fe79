/*
 * Panel showing one student's homework upload; its XAML binds to the StudentHomeWorkUploadModel
 * passed to SetViewModel.
 */
using System.Windows.Controls;
using MiroVan.Model.Course;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// HomeWorkItemPanel.xaml 的交互逻辑
    /// </summary>
    public partial class HomeWorkItemPanel : UserControl
    {
        public HomeWorkItemPanel()
        {
            InitializeComponent();
        }

        public void SetViewModel(StudentHomeWorkUploadModel model)
        {
            // Setting DataContext again rebinds the panel to another upload.
            DataContext = model;
        }
    }
}
