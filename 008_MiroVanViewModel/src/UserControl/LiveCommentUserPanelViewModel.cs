/*
 * Holds the bindable state of one user entry in a live-session comment panel: a checked flag, an
 * avatar string, a display name, a user id and an enabled flag. Each setter stores the value and
 * then raises a change notification through the MVVM Light base class, so bound controls refresh
 * on every assignment, even when the new value equals the old one.
 */
using GalaSoft.MvvmLight;

namespace MiroVan.ViewModel.UserControl
{
    public class LiveCommentUserPanelViewModel:ViewModelBase
    {
        private bool _isChecked;
        
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // The field is written before the notification is raised, so a bound control that
                // reads IsChecked in response already sees the new value.
                _isChecked = value;
                RaisePropertyChanged(()=>IsChecked);
            }
        }

        private string _userAvater;

        public string UserAvater
        {
            get { return _userAvater; }
            set
            {
                _userAvater = value;
                RaisePropertyChanged(()=>UserAvater);
            }

        }

        private string _userName;

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                RaisePropertyChanged(()=>UserName);
            }
        }

        private string _userId;

        public string UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                RaisePropertyChanged(()=>UserId);
            }
        }

        private bool _isEnable;

        public bool IsEnable
        {
            get
            {
                return _isEnable;
            }
            set
            {
                _isEnable = value;
                RaisePropertyChanged(()=>IsEnable);
            }
        }
    }
}
