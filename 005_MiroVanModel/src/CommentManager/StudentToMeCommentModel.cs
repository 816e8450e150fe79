/*
 * Holds one received comment with its rating, reply state and reply as bindable properties. Each
 * setter stores the value and then raises PropertyChanged via MvvmLight's ObservableObject, using
 * a lambda so the notified name tracks the property name. Values are never computed from each
 * other; callers must set every field they want shown.
 */
using GalaSoft.MvvmLight;

namespace MiroVan.Model.CommentManager
{
    public class StudentToMeCommentModel : ObservableObject
    {
        private string _id;

        public string Id
        {
            get { return _id; }
            set
            {
                // The raise happens even when the value is unchanged, because the setter does no
                // comparison first.
                _id = value;

                RaisePropertyChanged(() => Id);
            }
        }

        private string _avater;

        public string Avater
        {
            get { return _avater; }
            set
            {
                _avater = value;

                RaisePropertyChanged(() => Avater);
            }
        }

        private string _userName;

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;

                RaisePropertyChanged(() => UserName);
            }
        }

        private string _commentDate;

        public string CommentDate
        {
            get { return _commentDate; }
            set
            {
                _commentDate = value;

                RaisePropertyChanged(() => CommentDate);
            }
        }

        /// <summary>
        /// Starts at 0 and takes any int with no range check, so a bound rating control receives
        /// whatever the caller stored.
        /// </summary>
        private int _commentStar;

        public int CommentStar
        {
            get { return _commentStar; }
            set
            {
                _commentStar = value;

                RaisePropertyChanged(() => CommentStar);
            }
        }

        private string _commentContent;

        public string CommentContent
        {
            get { return _commentContent; }
            set
            {
                _commentContent = value;

                RaisePropertyChanged(() => CommentContent);
            }
        }

        /// <summary>
        /// Defaults to false; the class never changes it on its own, e.g. filling ReplyContent
        /// leaves it as it was.
        /// </summary>
        private bool _isCanReply;

        public bool IsCanReply
        {
            get { return _isCanReply; }
            set
            {
                _isCanReply = value;

                RaisePropertyChanged(() => IsCanReply);
            }
        }

        /// <summary>
        /// Null until assigned, so a binding on it gets null until a reply is stored.
        /// </summary>
        private string _replyContent;

        public string ReplyContent
        {
            get { return _replyContent; }
            set
            {
                _replyContent = value;

                RaisePropertyChanged(() => ReplyContent);
            }
        }

        /// <summary>
        /// Text only; no date parsing happens here.
        /// </summary>
        private string _replyDate;

        public string ReplyDate
        {
            get { return _replyDate; }
            set
            {
                _replyDate = value;

                RaisePropertyChanged(() => ReplyDate);
            }
        }

        /// <summary>
        /// Independent of CommentContent: updating the full text neither changes this value nor
        /// raises a notification for it.
        /// </summary>
        private string _shortContent;

        public string ShortContent
        {
            get { return _shortContent; }
            set
            {
                _shortContent = value;

                RaisePropertyChanged(() => ShortContent);
            }
        }

        /// <summary>
        /// Likewise set apart from ReplyContent; callers keep the two in step.
        /// </summary>
        private string _shortReplyContent;

        public string ShortReplyContent
        {
            get { return _shortReplyContent; }
            set
            {
                _shortReplyContent = value;

                RaisePropertyChanged(() => ShortReplyContent);
            }
        }
    }
}
