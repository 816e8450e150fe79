/*
 * Connects a class's chat to the shared Agora signaling engine. The constructor reads the channel
 * data, installs the engine callbacks, builds the login profile and creates the send command. When
 * login succeeds, the user's attributes are set and the channel is joined. Other events either add
 * a status line to ToolTip or handle users and messages. Received messages go out through the
 * Messenger at once; a sender not yet in EngineProvider.UserInfo gets a blank message that is
 * queued and filled in when the profile lookup returns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;
using AgroaInvoke.Signal;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.IServices.Live;
using MiroVan.Model.Live;
using MiroVan.ViewModel.UserControl;
using MiroVan.IServices;
using MiroVan.Infrastructure.DI;
using MiroVan.ViewModel.ViewModelHelper;

namespace MiroVan.ViewModel.LiveRoom
{
    public class ChatRoomViewModel:ViewModelBase
    {

        public ChatRoomViewModel()
        {
            // This is read before the callbacks are installed, because the login-success and send
            // paths use its channel name.
            _dynamicKeyModel = EngineProvider.DynamicKeyModel;
            SetSignalEngineCallBack();
            // The trimmed text is sent URL-encoded, so "a b" travels as "a+b" and is decoded on
            // receipt. The box is cleared without waiting for the send result.
            SendMessageCommand = new RelayCommand(() =>
            {
                if (!string.IsNullOrWhiteSpace(MessageText))
                {
                    EngineProvider.AgoraSignalEngine.MessageChannelSend(_dynamicKeyModel.ChannlName, HttpUtility.UrlEncode(MessageText.Trim()), "");
                    MessageText = string.Empty;
                }
              
            });
      
            // This runs after the callbacks are set: it fills _userInfoModel, which the
            // login-success callback passes to SetAttr before joining the channel, and logs in.
            LoginAndJoinChannel();

        }

        private void LoginAndJoinChannel()
        {
            _userInfoModel = new AgoraUserInfoModel()
            {
                UserId = UserInfoProviderBase.CurrentUser.UserBaseInfo.id,
                UserAvater = UserInfoProviderBase.CurrentUser.UserBaseInfo.avatar,
                UserName = UserInfoProviderBase.CurrentUser.UserBaseInfo.realName,
                UserTitle = UserInfoProviderBase.CurrentUser.UserBaseInfo.type == UserAccountType.Student ? "学生" : "老师",
                AgoraUid = "0",
                UserType = UserAccountType.Teacher
            };
            EngineProvider.AgoraSignalEngine.Login(_userInfoModel.AgoraUid, string.Empty);

        }

        private void SetSignalEngineCallBack()
        {
            // Each handler is assigned, not added, so it replaces any handler already set on the
            // shared container.
            EngineProvider.AgoraSignalEngine.AgoraSignalCallBackContainer.LoginSuccessEventInstance =
                (uid, fd) =>
                {
                    EngineProvider.AgoraSignalEngine.SetAttr(_userInfoModel);
                    EngineProvider.AgoraSignalEngine.ChannelJoin(_dynamicKeyModel.ChannlName);
                };
            // Failures are appended with a trailing newline, so ToolTip grows into a running log
            // instead of showing only the latest line.
            EngineProvider.AgoraSignalEngine.AgoraSignalCallBackContainer.LoginFailedEventInstance =
                ecode => { ToolTip += $"信令登录失败，错误码为：{ecode} \n"; };
            EngineProvider.AgoraSignalEngine.AgoraSignalCallBackContainer.ChannelJoinedEventInstance = (id, size) =>
            {
            };
            EngineProvider.AgoraSignalEngine.AgoraSignalCallBackContainer.ChannelJoinFailedEventInstance =
                (id, size, ecode) => { ToolTip += $"信令 加入频道失败，用户Id:{id}， 错误码为：{ecode}\n"; };
            EngineProvider.AgoraSignalEngine.AgoraSignalCallBackContainer.ChannelUserJoinedEventInstance =  async (account, size, uid) =>
            {
                // The account must be numeric text that fits in a uint, or Convert.ToUInt32
                // throws. Only users not yet cached trigger a lookup.
                if (!EngineProvider.UserInfo.ContainsKey(Convert.ToUInt32(account)))
                {
                    await GetUserInfoByUidAndSave(account);
                   
                }
            };

            EngineProvider.AgoraSignalEngine.AgoraSignalCallBackContainer.MessageSendSuccessEventInstance =
                (id, size) => { ToolTip += $"信令 消息发送成功， 用户id:{id} \n"; };
            EngineProvider.AgoraSignalEngine.AgoraSignalCallBackContainer.MessageSendErrorEventInstance =
                (id, size, ecode) => { ToolTip += $"信令 消息发送失败， 用户id:{id}， 错误码：{ecode} \n"; };
            EngineProvider.AgoraSignalEngine.AgoraSignalCallBackContainer.MessageChannelReceiveEventInstance =
                async (id, size, account, accountSize, uid, msg, msgSize) =>
                {
                    uint accountKey = Convert.ToUInt32(account);
                    if (EngineProvider.UserInfo.ContainsKey(accountKey) && EngineProvider.UserInfo[accountKey] != null)
                        NotifyUiReceivedMessage(EngineProvider.UserInfo[accountKey], msg);
                    else
                    {
                        NotifyUiReceivedMessage(account,msg);
                        // This is called after the blank message has been queued, so the lookup
                        // can find that message when it completes.
                        await GetUserInfoByUidAndSave(account);
                    }
                };
            EngineProvider.AgoraSignalEngine.AgoraSignalCallBackContainer.UserAttrAllResultEventInstance =
                (account, size, value, valueSize) =>
                {
                };

        }


        /// <summary>
        /// Builds a message for a sender whose profile is cached and broadcasts it under
        /// TokenReciveSignalMessage. The time stamp is the local receive time.
        /// </summary>
        private void NotifyUiReceivedMessage(AgoraUserInfoModel userInfo, string msg)
        {
            var messageViewModel = new UserMessageViewModel()
            {
                Message = HttpUtility.UrlDecode(msg),
                MessageTime = DateTime.Now.ToString("yyyy:MM:dd HH:mm"),
                UserAvater = userInfo.UserAvater,
                UserName = userInfo.UserName,
                UserTitle = userInfo.UserTitle
            };

            Messenger.Default.Send(new MessengerTransmissionModel()
            {
                TransmissionData = messageViewModel
            }, ConfigurationHelper.TokenReciveSignalMessage);
        }

        /// <summary>
        /// Builds the same message with an empty name, avatar and title, and keeps a reference to
        /// it under the account, so GetUserInfoByUidAndSave can fill it in after it has reached the
        /// UI.
        /// </summary>
        private void NotifyUiReceivedMessage(string account,string msg)
        {
            var messageViewModel = new UserMessageViewModel()
            {
                Message = HttpUtility.UrlDecode(msg),
                MessageTime = DateTime.Now.ToString("yyyy:MM:dd HH:mm"),
                UserAvater = "",
                UserName = "",
                UserTitle = ""
            };

            // A further message from the same account before the lookup ends joins the existing
            // list instead of starting a new one.
            if (_userReciveMsgNotGetAttr.ContainsKey(account))
            {
                _userReciveMsgNotGetAttr[account].Add(messageViewModel);
            }
            else
            {
                _userReciveMsgNotGetAttr.TryAdd(account,new List<UserMessageViewModel>(){messageViewModel});
            }

            Messenger.Default.Send(new MessengerTransmissionModel()
            {
                TransmissionData = messageViewModel
            }, ConfigurationHelper.TokenReciveSignalMessage);
        }

        /// <summary>
        /// Fetches the profile for uid through the live service. On failure the reason is sent
        /// under TokenExceptionHandler and nothing is stored.
        /// </summary>
        private async Task GetUserInfoByUidAndSave(string uid)
        {
            AgoraUserInfoModel userInfoModel=null;

            // userInfoModel is set only in the success branch of the result callback, so it stays
            // null when the call fails.
            await CommandWrapper.Wrapper(async () =>
            {
                var response = await _agroaService.GetStudentAgoraInfoUserInfo(uid);
                return response;
            }, (model =>
            {
                if (model.Success)
                {
                    userInfoModel = model.Result;
                }
                else
                {
                    Messenger.Default.Send<string>(model.Reason, ConfigurationHelper.TokenExceptionHandler);
                }
            }));

            // Only the lookup that first stores a given AgoraUid patches queued messages. The
            // cache key comes from the response, not from the uid argument.
            if (userInfoModel != null && !EngineProvider.UserInfo.ContainsKey(Convert.ToUInt32(userInfoModel.AgoraUid)))
            {
                EngineProvider.UserInfo.TryAdd(Convert.ToUInt32(userInfoModel.AgoraUid), userInfoModel);
                // Queued messages are found only when the returned AgoraUid text equals the
                // account string they were queued under.
                if (userInfoModel!=null&&_userReciveMsgNotGetAttr.ContainsKey(userInfoModel.AgoraUid))
                {
                    // These are the same instances already sent to the UI, changed in place.
                    foreach (var userMessageViewModel in _userReciveMsgNotGetAttr[userInfoModel.AgoraUid])
                    {
                        userMessageViewModel.UserName = userInfoModel.UserName;
                        userMessageViewModel.UserAvater = userInfoModel.UserAvater;
                        userMessageViewModel.UserTitle = userInfoModel.UserTitle;
                    }

                    List<UserMessageViewModel> removeItem;
                    // Removing the list ends the queue for this account, and later messages from
                    // it use the cache instead.
                    _userReciveMsgNotGetAttr.TryRemove(userInfoModel.AgoraUid,out removeItem);
                }

            }
        }



        private readonly ReadyForClassModel _dynamicKeyModel;
        private AgoraUserInfoModel _userInfoModel;
        private readonly ConcurrentDictionary<string, AgoraUserInfoModel> _otherSignalUserInfoModels = new ConcurrentDictionary<string,AgoraUserInfoModel>();
        /// <summary>
        /// Messages shown with a blank sender, keyed by account string, that are waiting for the
        /// profile lookup.
        /// </summary>
        private readonly ConcurrentDictionary<string,List<UserMessageViewModel>> _userReciveMsgNotGetAttr= new ConcurrentDictionary<string, List<UserMessageViewModel>>();
        private readonly ILiveService _agroaService = IocManager.Current.ResolveOptional<ILiveService>("");

        private string _toolTip;
        public string ToolTip
        {
            get { return _toolTip;}
            set
            {
                _toolTip = value;
                RaisePropertyChanged(()=>ToolTip);
            }
        }

        private string _messageText;
        public string MessageText
        {
            get { return _messageText; }
            set
            {
                _messageText = value;
                RaisePropertyChanged(() => MessageText);
            }
        }

        public ICommand SendMessageCommand { get; set; }

       
    }

   
}
