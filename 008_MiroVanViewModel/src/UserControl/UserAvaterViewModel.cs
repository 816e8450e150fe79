/*
 * Holds display and control state for one participant's video tile in a live room. Setting
 * IsMuteCamera or IsMuteAudio raises its notification and then calls straight into LivingCore or
 * the chat room, so each assignment is also a device action. The constructor subscribes to the
 * chat room's mute and cancel-mute events. Each handler decodes the message attachment as two
 * nested JSON layers and acts when the target id matches the local user, this tile's user, or
 * both. ExpandAction publishes the tile's image and user id through the MvvmLight Messenger.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using NIM;
using Newtonsoft.Json;
using NIMChatRoom;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices;
using MiroVan.ViewModel.NimLiveRoom;
using MiroVan.ViewModel.NimLiveRoom.Request;

namespace MiroVan.ViewModel.UserControl
{
    public class UserAvaterViewModel : ViewModelBase
    {
        private int _minHeight;
        public int MinHeight
        {
            get
            {
                return _minHeight;
            }
            set
            {
                _minHeight = value;
                RaisePropertyChanged(() => MinHeight);
            }
        }

        private int _minWidth;
        public int MinWidth
        {
            get
            {
                return _minWidth;
            }
            set
            {
                _minWidth = value;
                RaisePropertyChanged(() => MinWidth);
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

        /// <summary>
        /// 用户ID，服务器返回的代i歌userid长度超过yunxin服务器接受的长度，所以客户端会返回一个id
        /// </summary>
        public string UserId { get; set; }

        public  UserAccountType UserType { get; set; }

        public NimLiveType LiveType { get; set; }

        /// <summary>
        /// true,摄像头已经开启
        /// </summary>
        public bool IsInitedSource { get; set; }
        /// <summary>
        /// Supplied by the constructor; its two event subscriptions are never removed in this
        /// class, so the chat room keeps this tile reachable.
        /// </summary>
        private readonly ChatRoomViewModel _chatRoomViewModel;

        private bool _isMuteCamera;

        /// <summary>
        /// The setter calls MuteVideo on every assignment, even one that repeats the current value,
        /// and only after the notification is raised.
        /// </summary>
        public bool IsMuteCamera
        {
            get
            {
                return _isMuteCamera;
            }
            set
            {
                _isMuteCamera = value;
                RaisePropertyChanged(() => IsMuteCamera);

                //禁用相关视频操作
                MuteVideo(value);
            }
        }

        private bool _isMuteAudio;
        /// <summary>
        /// Same pattern as IsMuteCamera: each assignment runs MuteAudio, whose effect depends on
        /// the current user's account type.
        /// </summary>
        public bool IsMuteAudio
        {
            get
            {
                return _isMuteAudio;
            }
            set
            {
                _isMuteAudio = value;
                RaisePropertyChanged(() => IsMuteAudio);
                //禁用相关音频操作
                MuteAudio(value);
            }
        }

        private Visibility _audioVisibility;
        public Visibility AudioVisibility
        {
            get
            {
                return _audioVisibility;
            }
            set
            {
                _audioVisibility = value;
                RaisePropertyChanged(()=>AudioVisibility);
            }
        }

        private Visibility _vedioVisibility;
        public Visibility VedioVisibility
        {
            get
            {
                return _vedioVisibility;
            }
            set
            {
                _vedioVisibility = value;
                RaisePropertyChanged(() => VedioVisibility);
            }
        }

        private string _promptInfo;
        public string PromptInfo
        {
            get
            {
                return _promptInfo;
            }
            set
            {
                _promptInfo = value;
                RaisePropertyChanged(() => PromptInfo);
            }
        }

        private BitmapImage _cameraImageSource;
        public BitmapImage CameraImageSource
        {
            get
            {
                return _cameraImageSource;
            }
            set
            {
                _cameraImageSource = value;
                RaisePropertyChanged(() => CameraImageSource);
            }
        }

        public ICommand ExpandCommand { get; set; }

        public UserAvaterViewModel(ChatRoomViewModel chatRoomViewModel)
        {
            // Starts as an empty string so the UserId.Equals calls in the mute handlers have an
            // instance before a real id is assigned.
            UserId = "";
            ExpandCommand = new RelayCommand(ExpandAction);
            _chatRoomViewModel = chatRoomViewModel;
            _chatRoomViewModel.MutedEvent += ChatRoomViewModelOnMutedEvent;
            _chatRoomViewModel.CalcenlMutedEvent += ChatRoomViewModelOnCalcenlMutedEvent;
        }

        private void ChatRoomViewModelOnMutedEvent(object sender, Message message)
        {
            // The attachment holds a wrapper whose Data field is itself JSON, hence two
            // deserializations. The inner model's ToUserId names the muted user.
            var customeMessageArray = JsonConvert.DeserializeObject<CustomeMessageWrappClass>(message.MessageAttachment);
            var userAuthorityMessage = JsonConvert.DeserializeObject<CustomMessageModel<string>>(customeMessageArray.Data);
            // The two checks are independent. If the local user is the target, their audio input
            // is disabled; if this tile shows the target, its prompt text is set. On the local
            // user's own tile both happen.
            if (UserInfoProviderBase.CurrentUser.UserBaseInfo.id.Equals(userAuthorityMessage.ToUserId))
            {
                LivingCore.DisableDevice(NIMDeviceType.kNIMDeviceTypeAudioIn);
            }
            if (UserId.Equals(userAuthorityMessage.ToUserId))
            {
                PromptInfo = "已被静音";
            }
        }

        private void ChatRoomViewModelOnCalcenlMutedEvent(object sender, Message message)
        {
            var customeMessageArray = JsonConvert.DeserializeObject<CustomeMessageWrappClass>(message.MessageAttachment);
            var userAuthorityMessage = JsonConvert.DeserializeObject<CustomMessageModel<string>>(customeMessageArray.Data);
            if (UserInfoProviderBase.CurrentUser.UserBaseInfo.id.Equals(userAuthorityMessage.ToUserId))
            {
                // Reverses the muted handler: it re-enables audio input for the local user and
                // clears this tile's prompt.
                LivingCore.EnableDevice(NIMDeviceType.kNIMDeviceTypeAudioIn, "", (type, ret) => { }, 50);
            }
            if (UserId.Equals(userAuthorityMessage.ToUserId))
            {
                PromptInfo = "";
            }
        }

        private void ExpandAction()
        {
            // Receivers registered on the LiveRoomExpandUserAvater token get the tile's current
            // camera image and user id.
            Messenger.Default.Send(new MessengerTransmissionModel
            {
                TransmissionData = new ExpandModel()
                {
                    CurrentBitMapImage = _cameraImageSource,
                    CurrentUserId = UserId
                },
            }, ConfigurationHelper.LiveRoomExpandUserAvater);
        }

        private void MuteVideo(bool isMuted)
        {
            // Passes this tile's user id and the mute flag. The third argument is false here and
            // true in the non-student branch of MuteAudio.
            LivingCore.SetMemberInBlackList(UserId, isMuted,false);
        }

        private void MuteAudio(bool isMuted)
        {
            // For a student, only their own tile toggles the local audio input directly, but every
            // tile also sends an authority message naming UserId: UserMuted when muting,
            // UserCancelMuted otherwise. Other account types call SetMemberInBlackList with true
            // as the last argument instead of sending a message.
            if (UserInfoProviderBase.CurrentUser.UserType==UserAccountType.Student)
            {
                if (UserId.Equals(UserInfoProviderBase.CurrentUser.UserBaseInfo.id))
                {
                    if (isMuted)
                    {
                        LivingCore.DisableDevice(NIMDeviceType.kNIMDeviceTypeAudioIn);
                    }
                    else
                    {
                        LivingCore.EnableDevice(NIMDeviceType.kNIMDeviceTypeAudioIn, "", (type, ret) => { }, 50);
                    }
                }
                _chatRoomViewModel.SendAuthorityMessage(isMuted ? MessageType.UserMuted : MessageType.UserCancelMuted, UserId, "");
            }
            else
            {
                LivingCore.SetMemberInBlackList(UserId, isMuted, true);
            }
        }
    }

    /// <summary>
    /// Payload that ExpandAction places in MessengerTransmissionModel.TransmissionData.
    /// </summary>
    public class ExpandModel
    {
        public string CurrentUserId { get; set; }
        public BitmapImage CurrentBitMapImage { get; set; }
    }
}
