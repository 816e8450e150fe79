/*
 * Code-behind for an upload popup: a button closes it, and on load the supplied view model feeds
 * the popup and two upload sections.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Popup
{
    public partial class UpLoadPopup
    {
        public UpLoadPopup()
        {
            InitializeComponent();
        }
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Hides only the inner popup element.
            PopupContent.IsOpen = false;
        }

        public void SetDataContext(UploadPopupViewModel viewModel)
        {
            Loaded += (sender, args) =>
            {
                DataContext = viewModel;
                // Each section gets the first entry whose button name matches; none matching
                // throws.
                HomeWordUpload.DataContext=viewModel.FileUploadingPanelViewModels.First(s=>s.ButtonName.Equals("作业"));
                CourseWareUpload.DataContext=viewModel.FileUploadingPanelViewModels.First(s=>s.ButtonName.Equals("课件"));
            };
            
        }
    }
}
