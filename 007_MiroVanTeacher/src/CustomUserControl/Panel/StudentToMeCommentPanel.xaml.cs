/*
 * Fills the comment panel from a view model. A star control is built from the comment's star
 * value, the reply area is shown or collapsed, and then the view model becomes the binding source.
 * A null view model leaves the panel unchanged.
 */
using System.Windows.Controls;
using MiroVan.Model;
using MiroVan.Model.Student;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// StudentToMeCommentPanel.xaml 的交互逻辑
    /// </summary>
    public partial class StudentToMeCommentPanel : UserControl
    {
        public StudentToMeCommentPanel()
        {
            InitializeComponent();
        }

        public void SetDataContext(StudentToMeCommentPanelViewModel viewModel)
        {
            if(viewModel != null)
            {
                // The star and visibility setup reads the model directly, so it does not depend on
                // DataContext being set first.
                InitStar(viewModel);
                DataContext = viewModel;
            }
        }

        private void InitStar(StudentToMeCommentPanelViewModel viewModel)
        {
            Star star = new Star(false, viewModel.StudentToMeCommentModel.CommentStar, true);
            // Every call appends another star control, so repeated calls stack several rows.
            StarPanel.Children.Add(star);
            // The reply grid and border are collapsed when IsCanReply is true and visible when it
            // is false.
            ReplyContentGrid.Visibility = viewModel.StudentToMeCommentModel.IsCanReply ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            ReplyBorder.Visibility = viewModel.StudentToMeCommentModel.IsCanReply ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }
    }
}
