/*
 * Loads the panel's XAML and accepts its view model from a caller.
 */
using System.Windows;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    public partial class ClassRecordPanel
    {
        public ClassRecordPanel()
        {
            InitializeComponent();
        }

        public void SetDataContext(ClassRecordPanelViewModel viewModel)
        {
            // Applied immediately, not deferred to Loaded.
            DataContext = viewModel;
        }
    }
}
