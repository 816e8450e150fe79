/*
 * Stores the given student view model and makes it the panel's binding source only once the panel
 * has loaded.
 */
using System.Windows;
using System.Windows.Controls;
using MiroVan.Model;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// StudentPanel.xaml 的交互逻辑
    /// </summary>
    public partial class StudentPanel : UserControl
    {
        /// <summary>
        /// 保存的数据源
        /// </summary>
        private StudentPanelViewModel _studentPanelViewModel;


        public StudentPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 设置绑定的数据源
        /// </summary>
        /// <param name="studentPanelViewModel"></param>
        public void SetDataContext(StudentPanelViewModel studentPanelViewModel)
        {
            _studentPanelViewModel = studentPanelViewModel;
            // Each call subscribes one more handler, so two calls before load run both handlers in
            // order and the later view model stays bound.
            Loaded += (sender, args) =>
            {
                DataContext = studentPanelViewModel;
            };
        }
    }
}
