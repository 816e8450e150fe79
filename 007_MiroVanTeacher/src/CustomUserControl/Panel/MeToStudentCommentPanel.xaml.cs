/*
 * Displays a teacher-to-student comment, showing or hiding the reply area from its reply text
 * before the view model becomes the DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using MiroVan.ViewModel.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// MeToStudentCommentPanel.xaml 的交互逻辑
    /// </summary>
    public partial class MeToStudentCommentPanel : UserControl
    {
        public MeToStudentCommentPanel()
        {
            InitializeComponent();
        }

        public void SetDataContext(MeToStudentCommentPanelViewModel viewModel)
        {
            // A null view model is ignored, leaving the previous DataContext and visibility
            // unchanged.
            if (viewModel != null)
            {
                InitStar(viewModel);
                DataContext = viewModel;
            }
        }

        private void InitStar(MeToStudentCommentPanelViewModel viewModel)
        {
            // Both ReplyContentGrid and ReplyBorder collapse when ReplyContent is null or empty,
            // so a comment with no reply shows no reply area.
            ReplyContentGrid.Visibility = string.IsNullOrEmpty(viewModel.MeToStudentCommentModel.ReplyContent)
                ? Visibility.Collapsed
                : Visibility.Visible;
            ReplyBorder.Visibility = string.IsNullOrEmpty(viewModel.MeToStudentCommentModel.ReplyContent)
                ? Visibility.Collapsed
                : Visibility.Visible;
        }
    }
}
