/*
 * Groups one lesson's history courseware items under a title and a date string for display. Only
 * the title and date raise change notifications, so replacing TakeClassLogId or the item list
 * afterwards won't refresh bindings.
 */
#region using

using System.Collections.Generic;
using GalaSoft.MvvmLight;

#endregion

namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
    public class HistoryCourseWareRecordViewModel : ViewModelBase
    {
        private string _courseWareTitle;

        public string CourseWareTitle
        {
            get { return _courseWareTitle; }
            set
            {
                _courseWareTitle = value;
                RaisePropertyChanged(() => CourseWareTitle);
            }
        }

        private string _courseWareDate;

        public string CourseWareDate
        {
            get { return _courseWareDate; }
            set
            {
                _courseWareDate = value;
                RaisePropertyChanged(() => CourseWareDate);
            }
        }

        public string TakeClassLogId { get; set; }

        /// <summary>
        /// Each item handles its own download and use, and this list only holds them.
        /// </summary>
        public List<HistoryCourseWareItemViewModel> HistoryCourseWareItemViewModels { get; set; }
    }
}
