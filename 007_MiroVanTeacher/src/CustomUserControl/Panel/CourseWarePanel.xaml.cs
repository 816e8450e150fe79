/*
 * Shows a courseware view whose view model is bound only once the control's Loaded event fires.
 */
using System.Windows;
using System.Windows.Controls;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// CourseWarePanel.xaml 的交互逻辑
    /// </summary>
    public partial class CourseWarePanel : UserControl
    
    {
        public CourseWarePanel()
        {
            InitializeComponent();
        }

        public void SetDataContext(CourseWarePanelViewModel courseWarePanel)
        {
            // The handler stays subscribed, so every later Loaded reassigns the same view model,
            // and a call made after loading takes effect only at the next Loaded.
            Loaded += (sender, args) => { DataContext = courseWarePanel; };
        }
    }
}
