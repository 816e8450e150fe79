/*
 * Shows a user message view, storing the view model in a field and binding it as DataContext on
 * Loaded.
 */
using System.Windows;
using System.Windows.Controls;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// UserMessagePanel.xaml 的交互逻辑
    /// </summary>
    public partial class UserMessagePanel : UserControl
    {
        private UserMessageViewModel _viewModel;

        public UserMessagePanel()
        {
            InitializeComponent();
        }

        public void SetDataContext(UserMessageViewModel viewModel)
        {
            _viewModel = viewModel;
            // The lambda reads _viewModel when Loaded fires, so the latest SetDataContext call
            // wins, and each call adds another handler.
            Loaded += (sender, args) =>
            {
                DataContext = _viewModel;
            };
        }
    }
}
