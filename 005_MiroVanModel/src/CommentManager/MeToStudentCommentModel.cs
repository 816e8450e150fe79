/*
 * Holds one comment, its reply and the commenter's display data as strings for WPF binding. Every
 * property stores its value and then raises PropertyChanged through MvvmLight's ObservableObject,
 * so a bound view refreshes. No property derives its value from another; callers fill each one.
 */
using GalaSoft.MvvmLight;

namespace MiroVan.Model.CommentManager
{
    public class MeToStudentCommentModel : ObservableObject
    {
        private string _id;

        public string Id
        {
            get { return _id; }
            set
            {
                // No equality check comes first, so assigning the same value again still notifies
                // every binding.
                _id = value;

                // The lambda form lets MvvmLight read the property name from the expression, so
                // renaming the property keeps the notification name correct, where a string
                // literal would go stale.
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

        private string _courseName;

        public string CourseName
        {
            get { return _courseName; }
            set
            {
                _courseName = value;

                RaisePropertyChanged(() => CourseName);
            }
        }

        /// <summary>
        /// Kept separately from CommentContent and ShortComment; setting one of them does not
        /// update or notify the others.
        /// </summary>
        private string _showContent;

        public string ShowContent
        {
            get { return _showContent; }
            set
            {
                _showContent = value;

                RaisePropertyChanged(() => ShowContent);
            }
        }

        /// <summary>
        /// Stored as plain text; nothing in this class parses or formats it, so any comparison on
        /// it is by string, not by time.
        /// </summary>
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

        private string _shortComment;

        public string ShortComment
        {
            get { return _shortComment; }
            set
            {
                _shortComment = value;

                RaisePropertyChanged(() => ShortComment);
            }
        }

        /// <summary>
        /// Null until a caller assigns it, since the field has no initializer.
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
        /// Set independently of ReplyContent, so changing the full reply leaves this value and its
        /// bindings untouched.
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

        private string _replyDate;

        /// <summary>
        /// Also text with no parsing, like CommentDate.
        /// </summary>
        public string ReplyDate
        {
            get { return _replyDate; }
            set
            {
                _replyDate = value;

                RaisePropertyChanged(() => ReplyDate);
            }
        }
    }
}
