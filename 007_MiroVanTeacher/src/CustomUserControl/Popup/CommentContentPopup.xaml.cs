/*
 * Code-behind for a comment popup: SetDataContext binds the view model, then fills StarPanel with
 * a Star built from CommentStar when ShowStar is true, or a grey ReplyTime text block otherwise.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace MiroVan.Teacher.CustomUserControl.Popup
{
    /// <summary>
    /// CommentContentPopup.xaml 的交互逻辑
    /// </summary>
    public partial class CommentContentPopup : UserControl
    {
        public CommentContentPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// StarPanel is filled only here, so later changes to ShowStar, CommentStar or ReplyTime do
        /// not show until this is called again.
        /// </summary>
        public void SetDataContext(ViewModel.UserControl.CommentContentPopupViewModel viewModel)
        {
            this.DataContext = viewModel;
            this.InitStar(viewModel);
        }

        private void InitStar(ViewModel.UserControl.CommentContentPopupViewModel viewModel)
        {
            // Clearing first keeps repeated calls from stacking a second star or time entry.
            StarPanel.Children.Clear();
            if (viewModel.ShowStar)
            {
                var star = new Star(false, viewModel.CommentStar, true);
                StarPanel.Children.Add(star);
            }
            else
            {
                var replyTime = new TextBlock()
                {
                    FontSize = 14,
                    Foreground = new SolidColorBrush(Color.FromRgb(157, 157, 157)),
                    LineHeight = 5,
                    Text = viewModel.ReplyTime
                };
                StarPanel.Children.Add(replyTime);
            }
        }
    }
}
