/*
 * Drives a student's sign-in popup. The constructor starts a countdown from the given seconds, and
 * each tick lowers the bound CountDownSecond. SignCommand sends a StudentSignCallBack message
 * through the shared ChatRoomViewModel, flags the student as signed and stops the countdown; the
 * chat room's SignEndEvent also stops it. When the countdown raises OnStop, the handler detaches
 * from the chat room and publishes Signed or NotSign through the MVVM Light messenger, depending
 * on whether SignCommand ran first.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.ViewModel.NimLiveRoom.Request;

namespace MiroVan.ViewModel.NimLiveRoom.PopupPanel
{
    public class StudentSignViewModel:ViewModelBase
    {
        public int CountDownSecond
        {
            get { return _countDownSecond; }
            set
            {
                _countDownSecond = value;
                RaisePropertyChanged(()=>CountDownSecond);
            }
        }
        public StudentSignState State { get; set; }

        public ICommand SignCommand { get; set; }
        private int _countDownSecond;

        private readonly ChatRoomViewModel _chatRoomViewModel;

        private ViewModelHelper.CountDown _countDown;

        public StudentSignViewModel(ChatRoomViewModel chatRoomViewModel, int countDownSecond)
        {
            _chatRoomViewModel = chatRoomViewModel;
            CountDownSecond = countDownSecond;
            State = StudentSignState.Siging;
            SignCommand = new RelayCommand(SignAction);
            // This subscription is removed both in its own handler and in the OnStop handler, so
            // the chat room stops calling into this popup once the sign-in is over.
            chatRoomViewModel.SignEndEvent += ChatRoomViewModelOnSignEndEvent;
            StartCountDown();
        }

        private void ChatRoomViewModelOnSignEndEvent(object sender, NIMChatRoom.Message message)
        {
            _chatRoomViewModel.SignEndEvent -= ChatRoomViewModelOnSignEndEvent;
            _countDown.Stop();
        }

        private void SignAction()
        {
            _chatRoomViewModel.SendAuthorityMessage(MessageType.StudentSignCallBack, string.Empty, "");
            // Set before Stop so that when OnStop is handled the state resolves to Signed rather
            // than NotSign.
            _isSign = true;
            _countDown.Stop();
        }
        public void StartCountDown()
        {
            // Creation and start run on the WPF UI dispatcher, and Invoke blocks the caller until
            // both are done.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                _countDown = new ViewModelHelper.CountDown(CountDownSecond);
                _countDown.OnStart += (sender, args) =>
                {
                };
                _countDown.OnSecodChanged += (sender, args) =>
                {
                    // Each tick lowers the remaining seconds by one, so 30 becomes 29.
                    CountDownSecond--;
                };
                _countDown.OnStop += CountDownOnOnStop;
                _countDown.Start();
            }));
        }

        private bool _isSign;
        private void CountDownOnOnStop(object sender, EventArgs eventArgs)
        {
            _chatRoomViewModel.SignEndEvent -= ChatRoomViewModelOnSignEndEvent;
            // Only whether SignAction ran decides the outcome, so a stop caused by SignEndEvent
            // with no prior sign yields NotSign.
            State = _isSign ? StudentSignState.Signed : StudentSignState.NotSign;
            NotifyUiStateChanged(State);
        }

        private void NotifyUiStateChanged(StudentSignState state)
        {
            State = state;
            Messenger.Default.Send(new MessengerTransmissionModel
            {
                TransmissionData = state
            }, ConfigurationHelper.NotifyStudentSignStateChanged);
        }
    }

}
