/*
 * Gives a comment user panel its view model, but only once the control raises Loaded.
 */
using System.Windows.Controls;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Panel {
    public partial class LiveCommentUserPanel : UserControl {
        private readonly int _index;

        public LiveCommentUserPanel() {
            InitializeComponent();
        }

        public void SetDataContext(LiveCommentUserPanelViewModel viewModel) {
            // The view model is applied on the next Loaded event, not when this method is called.
            Loaded += (sender, args) => {
                DataContext = viewModel;
            };
        }
    }
}
