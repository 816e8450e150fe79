/*
 * Displays one course entry by using the ListItem property, read once when the control loads, as
 * the control's data context.
 */
using System.Windows;
using System.Windows.Controls;
using MiroVan.Model.Course;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// CoursePanel.xaml 的交互逻辑
    /// </summary>
    public partial class CoursePanel
    {
        public CourseListItem ListItem { get; set; }

        public CoursePanel()
        {
            InitializeComponent();
            // ListItem is read only at Loaded, so later assignments do not rebind, and a null
            // ListItem leaves DataContext untouched.
            this.Loaded += (object sender, RoutedEventArgs args) =>
            {
                if(ListItem!=null)
                this.DataContext = ListItem;
            };
        }
    }
}
