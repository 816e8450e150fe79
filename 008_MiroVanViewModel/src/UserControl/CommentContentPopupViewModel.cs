/*
 * Backs a popup that shows a comment: its heading, body text, star rating, reply time and whether
 * the rating is shown. IsOpen holds the open state. The close command clears it, and nothing here
 * sets it to true.
 */
using GalaSoft.MvvmLight;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;

namespace MiroVan.ViewModel.UserControl
{
    public class CommentContentPopupViewModel : ViewModelBase
    {
        private string _headContent;
        public string HeadContent
        {
            get { return _headContent; }
            set
            {
                _headContent = value;
                RaisePropertyChanged(()=>HeadContent);
            }
        }

        private string _commentContent;
        public string CommentContent
        {
            get { return _commentContent; }
            set
            {
                _commentContent = value;
                RaisePropertyChanged(()=>CommentContent);
            }
        }

        private int _commentStar;
        /// <summary>
        /// The setter accepts any integer, and no range is enforced on the star count.
        /// </summary>
        public int CommentStar
        {
            get { return _commentStar; }
            set
            {
                _commentStar = value;
                RaisePropertyChanged(()=>CommentStar);
            }
        }

        private bool _isOpen;
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                _isOpen = value;
                RaisePropertyChanged(()=>IsOpen);
            }
        }

        private bool _showStar;
        /// <summary>
        /// 是否显示评分
        /// </summary>
        public bool ShowStar
        {
            get { return _showStar; }
            set
            {
                _showStar = value;
                RaisePropertyChanged(()=>ShowStar);
            }
        }

        //回复时间
        private string _replyTime;

        /// <summary>
        /// The reply time is kept as a ready-made string, so whoever sets it is responsible for
        /// formatting the time.
        /// </summary>
        public string ReplyTime
        {
            get { return _replyTime; }
            set
            {
                _replyTime = value;
                RaisePropertyChanged(()=>ReplyTime);
            }
        }

        public ICommand CloseCommand { get; set; }

        public CommentContentPopupViewModel()
        {
            // Closing only sets IsOpen to false and raises its change notification. The comment
            // fields keep their values for the next time the popup opens.
            CloseCommand=new RelayCommand(() =>
            {
                IsOpen = false;
            });
        }
    }
}
