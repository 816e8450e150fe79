/*
 * Holds the minutes text, seconds text and open state of a countdown popup, and each setter raises
 * a change notification. Nothing here counts down, so the values must be set from outside.
 */
using GalaSoft.MvvmLight;

namespace MiroVan.ViewModel.UserControl
{
    public class CountDownPopupViewModel:ViewModelBase
    {
        private string _minute;

        public string Minute
        {
            get { return _minute; }
            set
            {
                _minute = value;
                RaisePropertyChanged(()=>Minute);
            }
        }

        private string _secods;

        public string Secods
        {
            get { return _secods; }
            set
            {
                _secods = value;
                RaisePropertyChanged(()=>Secods);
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
    }
}
