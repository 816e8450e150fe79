/*
 * Sign-in record panel whose bindings read from the SignRecordPanelViewModel passed to
 * SetViewModel.
 */
using System.Windows.Controls;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// SignRecordPanel.xaml 的交互逻辑
    /// </summary>
    public partial class SignRecordPanel : UserControl
    {
        public SignRecordPanel()
        {
            InitializeComponent();
        }

        public void SetViewModel(SignRecordPanelViewModel viewModel)
        {
            // Assigning a new view model re-evaluates all bindings against it.
            DataContext = viewModel;
        }
    }
}
