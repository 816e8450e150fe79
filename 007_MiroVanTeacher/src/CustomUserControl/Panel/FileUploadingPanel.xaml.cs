/*
 * Code-behind that only loads the panel's XAML; all behavior comes from its DataContext.
 */
using System.Windows.Controls;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// FileUploadingPanel.xaml 的交互逻辑：DataContext 为 FileUploadingPanelViewModel
    /// </summary>
    public partial class FileUploadingPanel : UserControl
    {
        public FileUploadingPanel()
        {
            InitializeComponent();
        }
    }
}
