/*
 * Runs the teacher's side of a classroom sign-in. The constructor keeps only the online students
 * from the given user map, and that count, together with a duration of 30 to 300 seconds, gates
 * the send button. SendSignCommand starts a countdown whose start handler opens a SignRecorder,
 * broadcasts a StudentSign message carrying the duration and listens for student callbacks, each
 * of which marks one student as signed. When the countdown stops, whether it runs out or
 * EndSignCommand ends it, the record is completed and passed to SignRecordCommand with the class
 * id, and a StudentSignEnd message is sent. Each state change is broadcast through the MVVM Light
 * messenger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Model.User;
using MiroVan.ViewModel.NimLiveRoom.Request;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
    public class TeacherSignViewModel : ViewModelBase
    {
        public int CurrentVirtualRoomNumber
        {
            get { return _currentVirtualRoomNumber; }
            set
            {
                _currentVirtualRoomNumber = value;
                RaisePropertyChanged(()=>CurrentVirtualRoomNumber);
            }
        }

        public int SignNumber
        {
            get { return _signNumber; }
            set
            {
                _signNumber = value;
                RaisePropertyChanged(()=>SignNumber);
            }
        }

        public bool IsSignButtonEnable
        {
            get { return _isSignButtonEnable; }
            set
            {
                _isSignButtonEnable = value;
                RaisePropertyChanged(() => IsSignButtonEnable);
            }
        }

        public int SignTickSecond
        {
            get { return _signTickSecond; }
            set
            {

                try
                {
                    // Outside 30 to 300 the button is disabled. Inside that range it is enabled
                    // only if at least one online student exists; otherwise its previous state is
                    // kept. For example, 20 disables it, and 60 with 5 students enables it.
                    if (value < 30 || value > 300)
                    {
                        IsSignButtonEnable = false;

                    }
                    else if (CurrentVirtualRoomNumber > 0)
                    {
                        IsSignButtonEnable = true;
                    }
                    _signTickSecond = value;



                    RaisePropertyChanged(() => SignTickSecond);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }

            }
        }

        public int CountDownSecond
        {
            get { return _countDownSecond; }
            set
            {
                _countDownSecond = value; 
                RaisePropertyChanged(() => CountDownSecond);
            }
        }

        public TeacherSignState State { get; set; }
        public ICommand SendSignCommand { get; set; }
        public ICommand EndSignCommand { get; set; }

        private int _currentVirtualRoomNumber;
        private int _signNumber;
        private bool _isSignButtonEnable;
        private int _signTickSecond;
        private int _countDownSecond;
         
        private readonly Dictionary<string, UserBriefInfo> _userBriefRecord;
        private readonly ChatRoomViewModel _chatRoomViewModel;

        private ViewModelHelper.CountDown _countDown;
        private bool _isStartSign;
        private SignRecorder _signRecorder;
        private readonly string _classId;

        public TeacherSignViewModel(Dictionary<string, UserBriefInfo> userBriefInfos, ChatRoomViewModel chatRoomViewModel, string classId)
        {
            // This is a filtered copy, so only students who are online at construction take part
            // and later joins are not counted.
            _userBriefRecord = userBriefInfos
                .Where(s => s.Value.UserType == UserAccountType.Student&&s.Value.IsUserOnline).ToDictionary(
                    pair => pair.Key, pair => pair.Value);
            _chatRoomViewModel = chatRoomViewModel;
            // The room number is the count of online students; it gates the button and becomes the
            // expected count in the record.
            CurrentVirtualRoomNumber = _userBriefRecord.Count;
            State = TeacherSignState.ReadyToStart;
            SendSignCommand = new RelayCommand(SendSignAction);
            EndSignCommand = new RelayCommand(EndSignAction);
            _classId = classId;
        }


        private void EndSignAction()
        {
           // Stop is forwarded only while a started countdown is running, so pressing end before
           // sending or after expiry does nothing.
           if(_isStartSign&&_countDown!=null&&_countDown.IsRunning())
               _countDown.Stop();
        }

        private void SendSignAction()
        {
            // The remaining time starts from the chosen duration and the signed counter resets, so
            // each new round counts from zero.
            CountDownSecond = SignTickSecond;
            SignNumber = 0;
            // A new CountDown is built for each round, and the handlers are attached to that
            // instance only.
            _countDown = new ViewModelHelper.CountDown(CountDownSecond);

            _countDown.OnStart += CountDownOnOnStart;
            _countDown.OnSecodChanged += CountDownOnOnSecodChanged;
            _countDown.OnStop += CountDownOnOnStop;
            _countDown.Start();
        }

        private void CountDownOnOnStop(object sender, EventArgs eventArgs)
        {
            _chatRoomViewModel.RecivedSignCallBackEvent -= ChatRoomViewModelOnRecivedSignCallBackEvent;
            // ActualSignNumber is recounted from the students' flags rather than taken from
            // SignNumber. The two agree because the callback handler flags each student at most
            // once.
            _signRecorder.SignEndTime = DateTime.Now;
            _signRecorder.ActualSignNumber = _signRecorder.StudentInfos.Count(s => s.IsSign);
            // The finished record goes to SignRecordCommand bound to this class id, and then the
            // students are told that sign-in has ended.
            var recordCommand = new SignRecordCommand(_classId);
            recordCommand.AddRecord(_signRecorder);
            _chatRoomViewModel.SendAuthorityMessage(MessageType.StudentSignEnd,string.Empty, "");


            State = TeacherSignState.End;
            NotifyUiStateChanged(TeacherSignState.End);

        }

        private void CountDownOnOnStart(object sender, EventArgs eventArgs)
        {
            _isStartSign = true;
            // Every student starts unsigned, and SignVirtualRoomNumber records how many were
            // expected; 5 online students gives 5.
            _signRecorder = new SignRecorder
            {
                SignStartTime = DateTime.Now,
                SignVirtualRoomNumber = CurrentVirtualRoomNumber,
                StudentInfos = InitTakPartInSignStudentInfo()

            };

            _chatRoomViewModel.SendAuthorityMessage(MessageType.StudentSign,string.Empty,SignTickSecond.ToString());
            // Removing the handler before adding it keeps a single subscription across repeated
            // rounds, so duplicate handlers cannot count one callback twice.
            _chatRoomViewModel.RecivedSignCallBackEvent -= ChatRoomViewModelOnRecivedSignCallBackEvent;
            _chatRoomViewModel.RecivedSignCallBackEvent += ChatRoomViewModelOnRecivedSignCallBackEvent;
      
            NotifyUiStateChanged(TeacherSignState.Siging);
        }

        private List<SignStudentInfo> InitTakPartInSignStudentInfo()
        {
            var result = new List<SignStudentInfo>();
            if (_userBriefRecord == null) return result;
            foreach (var info in _userBriefRecord.Values)
            {
                result.Add(new SignStudentInfo
                {
                    UserId = info.UserId,
                    Avater = info.UserAvater,
                    IsSign = false,
                    UserName = info.UserName

                });
            }
         
            return result;
        }

        private void ChatRoomViewModelOnRecivedSignCallBackEvent(object sender, NIMChatRoom.Message message)
        {
          // The sender id is matched against the participants captured at start. Unknown senders
          // and repeat callbacks from an already signed student are ignored, so SignNumber counts
          // each student once.
          var studentSign=  _signRecorder.StudentInfos.FirstOrDefault(s => s.UserId.Equals(message.SenderId));
            if (studentSign!=null&&studentSign.IsSign==false)
            {
                studentSign.SignTime = DateTime.Now;
                studentSign.IsSign = true;
                SignNumber++;
            }
           
        }

        private void CountDownOnOnSecodChanged(object sender, EventArgs eventArgs)
        {
            // Each tick lowers the bound remaining seconds by one.
            CountDownSecond--;
        }
        private void NotifyUiStateChanged(TeacherSignState state)
        {
            // State is stored as well as sent, so the property matches the messenger payload; the
            // token keeps teacher notifications apart from student ones.
            State = state;
            Messenger.Default.Send(new MessengerTransmissionModel
        {
            TransmissionData = state

        }, ConfigurationHelper.NotifyTeacherSignStateChanged);
        }
    }

}
