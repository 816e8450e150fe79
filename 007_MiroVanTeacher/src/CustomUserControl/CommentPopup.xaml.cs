/*
 * Hosts a comment popup whose XAML bindings take their data from the CommentPopupViewModel that
 * callers pass in once the control is built.
 */
using System.Windows.Controls;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl
{
    /// <summary>
    /// CommentPopup.xaml 的交互逻辑
    /// </summary>
    public partial class CommentPopup : UserControl
    {
        public CommentPopup()
        {
            InitializeComponent();
        }

        public void SetDataContext(CommentPopupViewModel commentPopupViewModel)
        {
            DataContext = commentPopupViewModel;
        }
    }
}
