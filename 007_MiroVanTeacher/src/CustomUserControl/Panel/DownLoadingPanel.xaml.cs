/*
 * Loads the panel's XAML; a given view model is bound when it loads.
 */
using System.Windows;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    public partial class DownLoadingPanel 
    {
        public DownLoadingPanel()
        {
            InitializeComponent();
        }

        public void SetDataContext(DownLoadingPanelViewModel viewModel)
        {
            // Each call adds another handler, and they run in subscription order.
            Loaded += (sender, args) =>
            {
                DataContext = viewModel;
            };
        }
    }
}
