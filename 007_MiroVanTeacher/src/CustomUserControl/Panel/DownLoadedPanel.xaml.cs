/*
 * Loads the panel XAML and binds a supplied view model on load.
 */
using System.Windows;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    public partial class DownLoadedPanel 
    {
        public DownLoadedPanel()
        {
            InitializeComponent();
        }

        public void SetDataContext(DownLoadedPanelViewModel viewModel)
        {
            // Called after loading, it waits for the next Loaded event.
            Loaded += (sender, args) =>
            {
                DataContext = viewModel;
            };
        }
    }
}
