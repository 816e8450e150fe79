/*
 * Code-behind for the comment reply popup; SetDataContext only assigns the given reply view model
 * as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MiroVan.Teacher.CustomUserControl.Popup
{
    /// <summary>
    /// CommentReplyPopup.xaml 的交互逻辑
    /// </summary>
    public partial class CommentReplyPopup : UserControl
    {
        public CommentReplyPopup()
        {
            InitializeComponent();
        }

        public void SetDataContext(ViewModel.UserControl.ReplyCommentViewModel replyCommentViewModel)
        {
            this.DataContext = replyCommentViewModel;
        }
    }
}
