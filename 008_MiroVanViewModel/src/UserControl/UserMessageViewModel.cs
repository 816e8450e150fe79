/*
 * Carries one chat message row: sender id, name, title, text and time, plus flags for whiteboard
 * authority and gift messages. Most properties raise change notifications; the avatar property
 * transforms its value on read and the title property filters what it accepts.
 */
using GalaSoft.MvvmLight;
using MiroVan.CommonHelper;
using MiroVan.Model;

namespace MiroVan.ViewModel.UserControl
{
    public class UserMessageViewModel : ViewModelBase
    {
        private string _userId;
        public string UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                _userId = value;
                RaisePropertyChanged(() => UserId);
            }
        }

        /// <summary>
        /// The raw value is stored, and every read passes it through CustomeIamgeUrl.GetImage with
        /// 64 and 64. The view therefore receives the derived value, and the notification makes the
        /// binding re-read it.
        /// </summary>
        private string _userAvater;
        public string UserAvater
        {
            get
            {
                return CustomeIamgeUrl.GetImage(_userAvater, 64, 64);
            }
            set
            {
                _userAvater = value;
                RaisePropertyChanged(() => UserAvater);
            }
        }

        private string _userName;
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                RaisePropertyChanged(() => UserName);
            }
        }

        private string _userTitle;
        /// <summary>
        /// 老师、学生
        /// </summary>
        public string UserTitle
        {
            get
            {
                return _userTitle;
            }
            set
            {
                // Any value other than "老师" or "学生" is ignored with no notification. The previous
                // title stays, or null if no value was ever accepted.
                if (value != "老师" && value != "学生")
                {
                    return;
                }
                _userTitle = value;
                RaisePropertyChanged(() => UserTitle);
            }
        }

        private string _message;
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                RaisePropertyChanged(() => Message);
            }
        }

        private string _messageTime;
        public string MessageTime
        {
            get
            {
                return _messageTime;
            }
            set
            {
                _messageTime = value;
                RaisePropertyChanged(() => MessageTime);
            }
        }

        /// <summary>
        /// Raises a notification on every assignment, including one that repeats the current value.
        /// </summary>
        private bool _isWhiteBoardAuthority;
        public bool IsWhiteBoardAuthority
        {
            get
            {
                return _isWhiteBoardAuthority;
            }
            set
            {
                _isWhiteBoardAuthority = value;
                RaisePropertyChanged(()=>IsWhiteBoardAuthority);
            }
        }

        /// <summary>
        /// 打赏消息
        /// </summary>
        public bool IsGiftMessage { get; set; }
    }
}
