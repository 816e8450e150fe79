/*
 * Holds one course entry that a student can tick in a class-choosing list. IsChecked, CourseName
 * and ClassTimeSpan raise change notifications through MvvmLight's ViewModelBase, so a bound view
 * refreshes whenever they are set.
 */
using GalaSoft.MvvmLight;

namespace MiroVan.ViewModel.StudentViewModel
{
    public class ClassChoosingViewModel:ViewModelBase
    {
        private bool _isChecked;
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                RaisePropertyChanged(()=>IsChecked);
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification, so a bound view only shows the value
        /// present when it first reads it.
        /// </summary>
        public string Id { get; set; }

        private string _courseName;
        public string CourseName
        {
            get
            {
                return _courseName;
            }
            set
            {
                _courseName = value;
                RaisePropertyChanged(()=>CourseName);
            }
        }

        private string _classTimeSpan;
        public string ClassTimeSpan
        {
            get
            {
                return _classTimeSpan;
            }
            set
            {
                _classTimeSpan = value;
                RaisePropertyChanged(()=>ClassTimeSpan);
            }
        }
    }
}
