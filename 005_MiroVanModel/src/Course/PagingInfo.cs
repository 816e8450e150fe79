/*
 * Tracks the current page and page count for a pager and derives four button-enabled flags from
 * them. Setting PageIndex or TotalPageCount reruns OnPageIndexChanged before raising its own
 * notification, so the flags already match when views react. PageSize and TotalDataCount play no
 * part in the flags.
 */
using GalaSoft.MvvmLight;

namespace MiroVan.Model.Course
{
    public class PagingInfo : ObservableObject
    {
        private int _pageIndex;

        public int PageIndex
        {
            get
            {
                return _pageIndex;
            }
            set
            {
                _pageIndex = value;

                // Runs before the PageIndex notification, so the flag notifications fire first and
                // bindings see consistent state.
                OnPageIndexChanged();

                RaisePropertyChanged(() => PageIndex);
            }
        }

        /// <summary>
        /// Plain auto-property: changing it raises no notification and does not touch the button
        /// flags.
        /// </summary>
        public int PageSize { get; set; }

        private int _totalPageCount;

        public int TotalPageCount
        {
            get
            {
                return _totalPageCount;
            }
            set
            {
                _totalPageCount = value;

                // Recomputing here too means setting PageIndex and TotalPageCount in either order
                // ends in the same flags; only the state between the two assignments differs.
                OnPageIndexChanged();

                RaisePropertyChanged(() => TotalPageCount);
            }
        }

        private int _totalDataCount;

        public int TotalDataCount
        {
            get
            {
                return _totalDataCount;
            }
            set
            {
                // Stored and notified only; the flag logic never reads it.
                _totalDataCount = value;

                RaisePropertyChanged(() => TotalDataCount);
            }
        }

        private bool _isFirstButtonEnable;

        public bool IsFirstButtonEnable
        {
            get
            {
                return _isFirstButtonEnable;
            }
            set
            {
                _isFirstButtonEnable = value;

                RaisePropertyChanged(() => IsFirstButtonEnable);
            }
        }

        private bool _isLastButtonEnable;

        public bool IsLastButtonEnable
        {
            get
            {
                return _isLastButtonEnable;
            }
            set
            {
                _isLastButtonEnable = value;

                RaisePropertyChanged(() => IsLastButtonEnable);
            }
        }

        private bool _isNextButtonEnable;

        public bool IsNextButtonEnable
        {
            get
            {
                return _isNextButtonEnable;
            }
            set
            {
                _isNextButtonEnable = value;

                RaisePropertyChanged(() => IsNextButtonEnable);
            }
        }

        private bool _isFinalButtonEnable;

        public bool IsFinalButtonEnable
        {
            get
            {
                return _isFinalButtonEnable;
            }
            set
            {
                _isFinalButtonEnable = value;

                RaisePropertyChanged(() => IsFinalButtonEnable);
            }
        }

        /// <summary>
        /// Chooses one of three cases from PageIndex and TotalPageCount; IsFirstButtonEnable and
        /// IsLastButtonEnable always receive the same value, as do IsNextButtonEnable and
        /// IsFinalButtonEnable.
        /// </summary>
        public void OnPageIndexChanged()
        {
            // Index 1, 0 or any negative value all count as the first page.
            if (PageIndex <= 1)
            {
                IsFirstButtonEnable = false;

                IsLastButtonEnable = false;

                // E.g. index 1 of 5 enables the forward pair; index 1 of 1, or of 0, disables all
                // four buttons.
                if (TotalPageCount > 1)
                {
                    IsNextButtonEnable = true;

                    IsFinalButtonEnable = true;
                }
                else
                {
                    IsNextButtonEnable = false;

                    IsFinalButtonEnable = false;
                }
            }
            else if (PageIndex < TotalPageCount)
            {
                // Strictly inside the range, e.g. index 3 of 5: every button is enabled.
                IsFirstButtonEnable = true;

                IsLastButtonEnable = true;

                IsNextButtonEnable = true;

                IsFinalButtonEnable = true;
            }
            else
            {
                // Reached when PageIndex is at least TotalPageCount and above 1, e.g. 5 of 5, or 7
                // of 5 when the index overshoots: backward pair on, forward pair off.
                IsFirstButtonEnable = true;

                IsLastButtonEnable = true;

                IsNextButtonEnable = false;

                IsFinalButtonEnable = false;
            }
        }
    }
}
