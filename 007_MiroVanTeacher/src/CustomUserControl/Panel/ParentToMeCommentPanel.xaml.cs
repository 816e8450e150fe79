/*
 * Displays a comment made to the teacher, adding a Star built from the view model's CommentStar to
 * StarPanel before binding the view model.
 */
using System.Windows.Controls;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// ParentToMeCommentPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ParentToMeCommentPanel : UserControl
    {
        public ParentToMeCommentPanel()
        {
            InitializeComponent();
        }

        public void SetDataContext(StudentToMeCommentPanelViewModel viewModel)
        {
            // Null view models are skipped, so no star is added.
            if (viewModel != null)
            {
                InitStar(viewModel);
                DataContext = viewModel;
            }
        }

        private void InitStar(StudentToMeCommentPanelViewModel viewModel)
        {
            var star = new Star(false, viewModel.StudentToMeCommentModel.CommentStar, true);
            // Each call appends another Star, because StarPanel is not cleared first.
            StarPanel.Children.Add(star);
        }
    }
}
