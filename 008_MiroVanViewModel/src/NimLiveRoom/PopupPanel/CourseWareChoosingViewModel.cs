/*
 * Holds the display and selection state of one classroom document offered for courseware
 * submission. The popup creates these items and reads IsChecked, Id and SourcePath on commit,
 * while the view binds to the rest.
 */
using MiroVan.CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
    /// <summary>
    /// 课件选择面板单个项目ViewModel
    /// </summary>
    public class CourseWareChoosingViewModel : ViewModelBase
    {
        #region 属性

        private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        private string _title;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        private string _courseWareName;

        public string CourseWareName
        {
            get { return _courseWareName; }
            set
            {
                _courseWareName = value;
                // The short name is recomputed on every set, so it always follows CourseWareName,
                // and a value written directly to ShortCourseWareName is replaced on the next name
                // change.
                ShortCourseWareName = Utils.StringCutting(_courseWareName, 24, 24);
                RaisePropertyChanged(() => CourseWareName);
            }
        }

        private string _shortCourseWareName;

        public string ShortCourseWareName
        {
            get { return _shortCourseWareName; }
            set
            {
                _shortCourseWareName = value;
                RaisePropertyChanged(() => ShortCourseWareName);
            }
        }

        private string _uploadTime;
        
        public string UploadTime
        {
            get { return _uploadTime; }
            set
            {
                _uploadTime = value;
                RaisePropertyChanged(() => UploadTime);
            }
        }

        /// <summary>
        /// Holds the document's ID, which the popup compares to skip documents it has already
        /// listed.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Source URL sent as the batch item's Url when this entry is checked.
        /// </summary>
        public string SourcePath { get; set; }

        #endregion
    }
}
