/*
 * Turns one SignRecorder into display data: its room number, the end date as a short date string,
 * and the signed-in count. It also builds one SignRecordUserViewModel per student who has not
 * signed in. SignRecordCommand creates it after a record is added and sends it to the view through
 * the messenger.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;

namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
    public class SignRecordPanelViewModel : ViewModelBase
    {
        /// <summary>
        /// A plain list with no change notification, filled in the constructor before the view
        /// receives the object.
        /// </summary>
        public List<SignRecordUserViewModel> NotSignUserInfo { get; set; }

        private int _currentRoomNumber;

        public int CurrentRoomNumber
        {
            get { return _currentRoomNumber; }
            set
            {
                _currentRoomNumber = value;
                RaisePropertyChanged(() => CurrentRoomNumber);
            }
        }

        private string _endDateTime;

        public string EndDateTime
        {
            get { return _endDateTime; }
            set
            {
                _endDateTime = value;
                RaisePropertyChanged(() => EndDateTime);
            }
        }

        private int _signedNumber;

        public int SignedNumber
        {
            get { return _signedNumber; }
            set
            {
                _signedNumber = value;
                RaisePropertyChanged(() => SignedNumber);
            }
        }

        /// <summary>
        /// recorder and its StudentInfos must not be null, because the Where call reads
        /// StudentInfos directly.
        /// </summary>
        public SignRecordPanelViewModel(SignRecorder recorder)
        {
            CurrentRoomNumber = recorder.SignVirtualRoomNumber;
            // Only the date part is kept and formatted with the current culture, so the end time
            // of day is not shown.
            EndDateTime = recorder.SignEndTime.ToShortDateString();
            // Copied from ActualSignNumber as stored, not counted from StudentInfos.
            SignedNumber = recorder.ActualSignNumber;
            NotSignUserInfo = new List<SignRecordUserViewModel>();
            // Only students with IsSign false are kept; with three students of whom one has not
            // signed in, NotSignUserInfo ends with one entry, in the order of StudentInfos.
            var notSignUsers = recorder.StudentInfos.Where(s => !s.IsSign);
            foreach (var notSignUser in notSignUsers)
            {
                var model = new SignRecordUserViewModel
                {
                    UserId = notSignUser.UserId,
                    UserAvater = notSignUser.Avater,
                    UserName = notSignUser.UserName
                };

                NotSignUserInfo.Add(model);
            }
        }
    }


    /// <summary>
    /// Holds a user's id, name and avatar for display, filled from a SignStudentInfo.
    /// </summary>
    public class SignRecordUserViewModel : ViewModelBase
    {
        private string _userId;

        public string UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                RaisePropertyChanged(() => UserId);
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

        private string _userAvater;

        public string UserAvater
        {
            get { return _userAvater; }
            set
            {
                _userAvater = value;
                RaisePropertyChanged(() => UserAvater);
            }
        }
    }
}
