/*
 * Joins one live-class chat room through LivingCore, sends text, gift and control messages into
 * it, and passes what arrives on to the rest of the app through MvvmLight Messenger tokens and C#
 * events. The constructor only records the room, the user's role and the user's display info.
 * InitChatRoomSdk then registers the SDK callbacks and asks for room auth. Its callback Cb logs
 * in, and LoginCallBack marks the room ready. Incoming custom messages are unwrapped from JSON and
 * dispatched by MessageType. ExitChatRoom releases the same callbacks and leaves. The class also
 * builds the sign-record and history-courseware lists for side panels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using NIM;
using NIMChatRoom;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.ExceptionHandler;
using MiroVan.Infrastructure.DI;
using MiroVan.IServices;
using MiroVan.IServices.Course;
using MiroVan.Model.Course;
using MiroVan.Model.Live;
using MiroVan.ViewModel.NimLiveRoom.PopupPanel;
using MiroVan.ViewModel.UserControl;
using MiroVan.ViewModel.ViewModelHelper;
using MessageType = MiroVan.ViewModel.NimLiveRoom.Request.MessageType;

namespace MiroVan.ViewModel.NimLiveRoom
{
    /// <summary>
    /// One instance serves one room: every auth, login, send and leave call uses the room id fixed
    /// at construction.
    /// </summary>
    public class ChatRoomViewModel : ViewModelBase
    {
        #region 字段

        private readonly long _roomId;
        /// <summary>
        /// Auth string delivered to Cb and passed straight on to ChatRoomLogin.
        /// </summary>
        private string _authResult;
        /// <summary>
        /// Read once at construction. It picks the visible chat panel and limits lock and release
        /// screen forwarding to students.
        /// </summary>
        private readonly UserAccountType _userAccountType;
        /// <summary>
        /// Set from the SDK exit callback when another login of the same account pushes this one
        /// out; volatile because it is written from that callback.
        /// </summary>
        private volatile bool isKickOut;

        #endregion

        #region 属性

        private Visibility _studentChatRoomVisibility;

        /// <summary>
        /// Bound by the view; the constructor always sets it opposite to TeacherChatRoomVisibility.
        /// </summary>
        public Visibility StudentChatRoomVisibility
        {
            get { return _studentChatRoomVisibility; }
            set
            {
                _studentChatRoomVisibility = value;
                RaisePropertyChanged(() => StudentChatRoomVisibility);
            }
        }

        /// <summary>
        /// Captured once at construction; supplies name and avatar for the local echo of messages
        /// this user sends.
        /// </summary>
        public UserMessageViewModel CurrentUserInfo { get; }
        private Visibility _teacherChatRoomVisibility;

        public Visibility TeacherChatRoomVisibility
        {
            get { return _teacherChatRoomVisibility; }
            set
            {
                _teacherChatRoomVisibility = value;
                RaisePropertyChanged(() => TeacherChatRoomVisibility);
            }
        }



        #endregion

        #region 事件

        #region 接受消息事件

        /// <summary>
        /// 学生收到自主签到回调，表明签到申请已经发出
        /// </summary>
        public event EventHandler<Message> RecivedSignCallBackEvent;

        /// <summary>
        /// 老师收到签到请求
        /// </summary>
        public event EventHandler<Message> RecivedSignEvent;

        /// <summary>
        /// 学生收到签到结束
        /// </summary>
        public event EventHandler<Message> SignEndEvent;

        /// <summary>
        /// 学生收到禁言信号
        /// </summary>
        public event EventHandler<Message> MutedEvent;

        /// <summary>
        /// 学生收到解除禁言信号
        /// </summary>
        public event EventHandler<Message> CalcenlMutedEvent;
        #endregion

        #endregion

        #region 方法

        #region 初始化

        /// <summary>
        /// Requires UserInfoProviderBase.CurrentUser to be filled in already. Any account type
        /// other than Student gets the teacher panel. No SDK work happens here, so InitChatRoomSdk
        /// must be called afterwards.
        /// </summary>
        public ChatRoomViewModel(long roomId)
        {
            _roomId = roomId;
            _userAccountType = UserInfoProviderBase.CurrentUser.UserBaseInfo.type;
            if (_userAccountType == UserAccountType.Student)
            {
                StudentChatRoomVisibility = Visibility.Visible;
                TeacherChatRoomVisibility = Visibility.Collapsed;
            }
            else
            {
                StudentChatRoomVisibility = Visibility.Collapsed;
                TeacherChatRoomVisibility = Visibility.Visible;
            }
            CurrentUserInfo = new UserMessageViewModel
            {
                UserName = UserInfoProviderBase.CurrentUser.UserBaseInfo.realName,
                UserAvater = UserInfoProviderBase.CurrentUser.UserBaseInfo.avatar
            };
            // Only LoginCallBack sets this to true, and nothing here sets it back to false.
            IsInitCompleted = false;
        }

        private bool _isInitCompleted;

        /// <summary>
        /// Bindable readiness flag: true once login reports the room-auth-over step with success.
        /// </summary>
        public bool IsInitCompleted
        {
            get { return _isInitCompleted; }
            set
            {
                _isInitCompleted = value;
                RaisePropertyChanged(() => IsInitCompleted);
            }
        }
        /// <summary>
        /// The same list instance is returned by InitHistoryCourseWareRecord, and each call appends
        /// to it.
        /// </summary>
        private readonly List<HistoryCourseWareRecordViewModel> _historyCourseWareRecordViewModels = new List<HistoryCourseWareRecordViewModel>();
        /// <summary>
        /// Resolved from the IoC container when the instance is created; GetCourseList is its only
        /// user here.
        /// </summary>
        private readonly ICourseService _courseService = IocManager.Current.ResolveOptional<ICourseService>("");

        /// <summary>
        /// Callbacks are registered before GetChatRoomAuth, so they already exist when Cb triggers
        /// login and the login, message and exit events start to arrive.
        /// </summary>
        public void InitChatRoomSdk()
        {
            LivingCore.InitChatRoom();
            LivingCore.SetLoginCallBack(LoginCallBack);
            LivingCore.SetChatExitCallBack(ExitChatRoomCallBack);
            LivingCore.SetSendMessageCallBack(SendMessageCallBack);
            LivingCore.SetRecivedMessagedCallBack(ReciveMessageCallBack);
            LivingCore.GetChatRoomAuth(_roomId, Cb);
        }
        #endregion



        #region 发送消息
        /// <summary>
        /// Sends text as a PlainText custom message, not the SDK text type. It returns a view model
        /// for immediate local display. Send failures arrive later in SendMessageCallBack, so the
        /// returned item is shown whether or not delivery succeeds.
        /// </summary>
        public UserMessageViewModel SendPlainTextMessage(string message)
        {
            Request.CustomMessageModel<string> customMsg = new Request.CustomMessageModel<string>
            {
                MessageType = MessageType.PlainText,
                MessageContent = message
            };
            UserMessageViewModel c = new UserMessageViewModel()
            {
                UserName = CurrentUserInfo.UserName,
                UserAvater = CurrentUserInfo.UserAvater,
                Message = message,
            };
            LivingCore.SendCustomMessage<string>(_roomId, customMsg);
            return c;
        }

        /// <summary>
        /// 自定义消息
        /// </summary>
        /// <param name="messageType">消息类型</param>
        /// <param name="userId">授权人</param>
        /// <param name="message">消息内容</param>
        public void SendAuthorityMessage(MessageType messageType, string userId, string message = "")
        {
            // ToUserId names the target. Every client in the room receives the message, and for
            // whiteboard messages only the client whose user id matches acts on it (see
            // WhiteboardAuthorityNotfiy).
            Request.CustomMessageModel<string> authorityMessage = new Request.CustomMessageModel<string>
            {
                MessageType = messageType,
                ToUserId = userId,
                MessageContent = message
            };
            LivingCore.SendCustomMessage<string>(_roomId, authorityMessage);
        }
        /// <summary>
        /// Looks up the gift by id in LiveGlobalInfoProvider.GiftModels and returns null without
        /// sending if it is absent. Otherwise the gift JSON is used both as the message content and
        /// as the local echo text, so display code must read Message as JSON when IsGiftMessage is
        /// true.
        /// </summary>
        public UserMessageViewModel SendGiftMessage(string giftId)
        {
            GiftModel giftModel = LiveGlobalInfoProvider.GiftModels.FirstOrDefault(s => s.Id.Equals(giftId));
            if (giftModel == null)
            {
                return null;
            }
            Request.GiftModel giftMessage = new Request.GiftModel()
            {
                Content = giftModel.Name,
                Url = giftModel.ImageUrl,
                UserName = UserInfoProviderBase.CurrentUser.UserBaseInfo.realName,
                UserAvater = UserInfoProviderBase.CurrentUser.UserBaseInfo.avatar
            };
            var giftMsg = JsonConvert.SerializeObject(giftMessage);
            Request.CustomMessageModel<string> customMsg = new Request.CustomMessageModel<string>
            {
                MessageType = MessageType.Gift,
                MessageContent = giftMsg
            };
            UserMessageViewModel c = new UserMessageViewModel()
            {
                UserName = CurrentUserInfo.UserName,
                UserAvater = CurrentUserInfo.UserAvater,
                Message = giftMsg,
                IsGiftMessage = true
            };
            LivingCore.SendCustomMessage<string>(_roomId, customMsg);
            return c;
        }
        #endregion


        #region 回调

        /// <summary>
        /// Auth callback. On success it stores the auth string and logs in with the user's avatar
        /// and real name. On any other code it shows a popup, login is never attempted, and
        /// IsInitCompleted stays false.
        /// </summary>
        private void Cb(ResponseCode code, string result)
        {
            if (code == ResponseCode.kNIMResSuccess)
            {
                _authResult = result;
                LivingCore.ChatRoomLogin(_roomId, _authResult, UserInfoProviderBase.CurrentUser.UserBaseInfo.avatar, UserInfoProviderBase.CurrentUser.UserBaseInfo.realName);
                return;
            }
            NotifyWithOutAction(LiveCommonMessageType.Normal, @"聊天室授权信息获取失败，请退出后重新进入！");
        }

        /// <summary>
        /// Called for each login step. Only success at the room-auth-over step marks the room
        /// ready. A non-success code at any step shows the failure popup, but the flag is not
        /// reset.
        /// </summary>
        private void LoginCallBack(NIMChatRoomLoginStep loginStep, ResponseCode errorCode, ChatRoomInfo roomInfo, MemberInfo memberInfo)
        {
            if (loginStep == NIMChatRoomLoginStep.kNIMChatRoomLoginStepRoomAuthOver && errorCode == ResponseCode.kNIMResSuccess)
            {
                IsInitCompleted = true;
            }
            if (errorCode != ResponseCode.kNIMResSuccess)
            {
                NotifyWithOutAction(LiveCommonMessageType.Normal, @"聊天室进入失败，请退出后重新进入！");
            }
        }

        /// <summary>
        /// Three outcomes. A multi-spot kick sets the flag, broadcasts LiveKickOut and shows a
        /// blocking popup. A normal exit is silent. Any other reason shows a popup containing the
        /// reason's enum name.
        /// </summary>
        private void ExitChatRoomCallBack(long roomId, ResponseCode errorCode, NIMChatRoomExitReason reason)
        {
            if (reason == NIMChatRoomExitReason.kNIMChatRoomExitReasonKickByMultiSpot)
            {
                isKickOut = true;
                Messenger.Default.Send(new MessengerTransmissionModel(), ConfigurationHelper.LiveKickOut);
                InformationPopupViewModel informationPopupViewModel = new InformationPopupViewModel
                {
                    InfomationText = "您已在其他端进入虚拟教室，您已被迫下线！",
                    IsOpen = true
                };
                // The closure captures the popup itself, so its confirm button only closes that
                // popup.
                informationPopupViewModel.SetCommiteAction(() =>
                {
                    informationPopupViewModel.IsOpen = false;
                });
                Messenger.Default.Send(new MessengerTransmissionModel { TransmissionData = informationPopupViewModel }, ConfigurationHelper.TokenDeletePopup);
                return;
            }

            //主动退出聊天室不消息比提示
            if (reason == NIMChatRoomExitReason.kNIMChatRoomExitReasonExit)
            {
                return;
            }

            NotifyWithOutAction(LiveCommonMessageType.Normal, $"聊天室链接出错，错误原因：{reason}");
        }


        /// <summary>
        /// Only failures are reported; successful sends need no further action because
        /// SendPlainTextMessage and SendGiftMessage already returned the local echo.
        /// </summary>
        private void SendMessageCallBack(long roomId, ResponseCode code, Message message)
        {
            if (code != ResponseCode.kNIMResSuccess)
            {
                MessageSendFailNotify();
            }
        }

        /// <summary>
        /// SDK text messages become chat entries directly. Custom messages are JSON wrappers,
        /// parsed and dispatched below. All other SDK message types are ignored.
        /// </summary>
        private void ReciveMessageCallBack(long roomId, Message message)
        {
            if (message.MessageType == NIMChatRoomMsgType.kNIMChatRoomMsgTypeText)
            {
                //普通文字消息
                UserMessageViewModel txtMessageViewModel = new UserMessageViewModel()
                {
                    UserId = message.SenderId,
                    UserAvater = message.SenderAvator,
                    UserName = message.SenderNickName,
                    Message = message.MessageAttachment,
                    IsGiftMessage = false
                };
                MessageReciveNotify(txtMessageViewModel);
            }
            else if (message.MessageType == NIMChatRoomMsgType.kNIMChatRoomMsgTypeCustom)
            {
                //自定义消息 都在这里分类处理
                Request.CustomeMessageWrappClass wrappClass = null;
                try
                {
                    // A malformed attachment is written to the console and rethrown, so the
                    // exception leaves this SDK callback.
                    wrappClass = JsonConvert.DeserializeObject<Request.CustomeMessageWrappClass>(message.MessageAttachment);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }

                // ChatRoomMessage wrappers carry a second JSON layer in Data that is parsed into
                // the model. Gift wrappers carry the gift JSON raw, so a Gift model is filled in
                // by hand.
                Request.CustomMessageModel<string> baseCustomMessageModel = new Request.CustomMessageModel<string>();
                if (wrappClass.Type == Request.WrapperMessageType.ChatRoomMessage)
                {
                    baseCustomMessageModel = JsonConvert.DeserializeObject<Request.CustomMessageModel<string>>(wrappClass.Data);
                }
                else if (wrappClass.Type == Request.WrapperMessageType.Gift)
                {
                    baseCustomMessageModel.MessageType = MessageType.Gift;
                    baseCustomMessageModel.MessageContent = wrappClass.Data;
                }


                // PlainText and InClassPractice arrive as custom messages but produce no action in
                // this switch.
                switch (baseCustomMessageModel.MessageType)
                {
                    #region 普通文本

                    case MessageType.PlainText:
                        break;
                    #endregion

                    #region 课中练习

                    case MessageType.InClassPractice:
                        break;
                    #endregion

                    #region 收到白板标注授权

                    case MessageType.WhiteboardAuthority:
                        // The addressed user id is passed along so that only that client forwards
                        // the authority change.
                        WhiteboardAuthorityNotfiy(baseCustomMessageModel.ToUserId, MessageType.WhiteboardAuthority);
                        break;
                    #endregion

                    #region 失去白板标注授权

                    case MessageType.WhiteboardLoseAuthority:
                        WhiteboardAuthorityNotfiy(baseCustomMessageModel.ToUserId, MessageType.WhiteboardLoseAuthority);
                        break;
                    #endregion

                    #region 礼物信息
                    case MessageType.Gift:
                        // Message holds the raw gift JSON, matching what SendGiftMessage echoes
                        // locally, and IsGiftMessage tells the view to treat it as a gift.
                        UserMessageViewModel msg = new UserMessageViewModel()
                        {
                            UserId = message.SenderId,
                            UserAvater = message.SenderAvator,
                            UserName = message.SenderNickName,
                            Message = baseCustomMessageModel.MessageContent,
                            IsGiftMessage = true
                        };
                        MessageReciveNotify(msg);
                        break;
                    #endregion

                    #region 收到锁屏指令

                    case MessageType.PcLockScreen:
                        LockScreenNotify();
                        break;
                    #endregion

                    #region 收到解除锁屏指令

                    case MessageType.PcReleaseScreen:
                        ReleaseScreenNotify();
                        break;
                    #endregion

                    #region 接受签到申请

                    case MessageType.StudentSign:
                        // Sign and mute cases pass the raw SDK Message, not the parsed model, so
                        // event handlers must read the attachment themselves.
                        OnRecivedSignEvent(message);
                        break;
                    #endregion
                    #region 接收签到回调

                    case MessageType.StudentSignCallBack:
                        OnRecivedSignCallBackEvent(message);
                        break;
                    #endregion

                    #region 签到结束
                    case MessageType.StudentSignEnd:
                        OnSignEndEvent(message);
                        break;
                    #endregion

                    #region 禁言消息
                    case MessageType.AudioMute:
                        OnMutedEvent(message);
                        break;
                    #endregion

                    #region 解除禁言
                    case MessageType.CancelAudioMute:
                        OnCalcenlMutedEvent(message);
                        break;
                    #endregion

                    default:
                        // Any MessageType without a case throws out of the receive callback.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        #endregion

        #region 退出聊天室
        /// <summary>
        /// Releases the four callbacks registered in InitChatRoomSdk, then leaves the room.
        /// </summary>
        public void ExitChatRoom()
        {
            LivingCore.ReleaseLoginCallBack(LoginCallBack);
            LivingCore.ReleaseRecivedMessagedCallBack(ReciveMessageCallBack);
            LivingCore.ReleaseSendMessageCallBack(SendMessageCallBack);
            LivingCore.ReleaseChatExitCallBack(ExitChatRoomCallBack);
            LivingCore.LeaveChatRoom(_roomId);
        }
        #endregion

        #region Notify

        #region 消息通知
        private void MessageSendFailNotify()
        {
            // Carries no payload; recipients only learn that some send failed.
            Messenger.Default.Send(new MessengerTransmissionModel { }, ConfigurationHelper.MessageSendFail);
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the calling thread waits until every RecivedMessage
        /// recipient has run on the UI thread. Recipient exceptions are written to the console and
        /// rethrown.
        /// </summary>
        private void MessageReciveNotify(UserMessageViewModel messageViewModel)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    Messenger.Default.Send(new MessengerTransmissionModel
                    {
                        TransmissionData = messageViewModel
                    }, ConfigurationHelper.RecivedMessage);
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                    throw;
                }
            });

        }

        private void WhiteboardAuthorityNotfiy(string toUserId, MessageType messageType)
        {
            // Compares the current user's id with the target id. Messages addressed to other
            // users, including a null target, are dropped.
            if (UserInfoProviderBase.CurrentUser.UserBaseInfo.id.Equals(toUserId))
            {
                Messenger.Default.Send(new MessengerTransmissionModel { TransmissionData = messageType }, ConfigurationHelper.ReciveWhiteboardAuthorityMessage);
            }
        }

        /// <summary>
        /// Teachers ignore lock commands. Lock and release share the StudentLockScreen token and
        /// differ only in the MessageType payload.
        /// </summary>
        private void LockScreenNotify()
        {
            if (_userAccountType == UserAccountType.Student)
            {
                Messenger.Default.Send(new MessengerTransmissionModel { TransmissionData = MessageType.PcLockScreen },
                    ConfigurationHelper.StudentLockScreen);
            }
        }

        private void ReleaseScreenNotify()
        {
            if (_userAccountType == UserAccountType.Student)
            {
                // Same token as the lock command; recipients distinguish release by the
                // PcReleaseScreen payload.
                Messenger.Default.Send(new MessengerTransmissionModel { TransmissionData = MessageType.PcReleaseScreen }, ConfigurationHelper.StudentLockScreen);
            }
        }

        #endregion

        #region 事件回调方法

        #region 接受消息相关事件回调方法
        /// <summary>
        /// 收到签到申请回调
        /// </summary>
        protected virtual void OnRecivedSignCallBackEvent(Message e)
        {
            // Null-conditional raise with no subscribers is a no-op; the raise methods are virtual
            // so subclasses can intercept.
            RecivedSignCallBackEvent?.Invoke(this, e);
        }

        /// <summary>
        /// 收到签到申请回调
        /// </summary>
        protected virtual void OnRecivedSignEvent(Message e)
        {
            RecivedSignEvent?.Invoke(this, e);
        }

        /// <summary>
        /// 收到签到结束回调
        /// </summary>
        protected virtual void OnSignEndEvent(Message e)
        {
            SignEndEvent?.Invoke(this, e);
        }

        /// <summary>
        /// 收到禁言回调
        /// </summary>
        protected virtual void OnMutedEvent(Message e)
        {
            MutedEvent?.Invoke(this, e);
        }

        /// <summary>
        /// 收到解除禁言回调
        /// </summary>
        protected virtual void OnCalcenlMutedEvent(Message e)
        {
            CalcenlMutedEvent?.Invoke(this, e);
        }
        #endregion

        #endregion

        #region 签到记录

        /// <summary>
        /// 请求签到数据，并返回对应的显示记录
        /// </summary>
        /// <returns></returns>
        public async Task<List<SignRecordPanelViewModel>> GetInitSignRecordViewModel()
        {
            // Loads sign data for the current class log and wraps each item in a panel view model,
            // keeping the order of the result; an empty result gives an empty list.
            SignRecordCommand command = new SignRecordCommand(LiveGlobalInfoProvider.TakeClassLogId);
            var res = await command.InitFile();
            List<SignRecordPanelViewModel> signRecordPanelViewModels = new List<SignRecordPanelViewModel>();
            foreach (var totalSignUserPanelViewModel in res)
            {
                SignRecordPanelViewModel signRecordPanelViewModel = new SignRecordPanelViewModel(totalSignUserPanelViewModel);
                signRecordPanelViewModels.Add(signRecordPanelViewModel);
            }

            return signRecordPanelViewModels;
        }
        #endregion

        #region 历史课件记录
        /// <summary>
        /// 请求历史课件记录数据，并返回对应的显示记录
        /// </summary>
        /// <returns></returns>
        public async Task<List<HistoryCourseWareRecordViewModel>> InitHistoryCourseWareRecord()
        {
            // Fetches finished course sessions and pairs each with the downloaded documents tagged
            // for that session.
            var courseItems = await GetCourseList();
            if (courseItems == null || courseItems.Count <= 0)
            {
                // When nothing is returned, the shared list is returned as it stands, possibly
                // holding entries from earlier calls.
                return _historyCourseWareRecordViewModels;
            }

            // Walks the service list backwards, so the panel order is the reverse of the order the
            // service returned.
            for (var i = courseItems.Count - 1; i >= 0; i--)
            {
                HistoryCourseWareRecordViewModel historyCourseWareRecordViewModel = new HistoryCourseWareRecordViewModel
                {
                    CourseWareDate = courseItems[i].ClassTime.ToString("yyyy/MM/dd"),
                    CourseWareTitle = $"{LiveGlobalInfoProvider.CourseName}_第 {courseItems[i].CourseTimeIndex * 2 - 1}/{courseItems[i].CourseTimeIndex * 2} 节课",
                    TakeClassLogId = courseItems[i].Id,
                    HistoryCourseWareItemViewModels = new List<HistoryCourseWareItemViewModel>()
                };
                // Scans the whole DocumentList for every session. Documents with an empty
                // extension are skipped, and the rest are kept only if their parsed TakeClassId
                // equals this session's Id, ignoring case.
                foreach (var courseWareInfo in LiveGlobalInfoProvider.DocumentList)
                {
                    if (string.IsNullOrEmpty(courseWareInfo.TransDocumentInfo.Extension))
                        continue;
                    var fileSaveInfo = FileExtensionInfo.CreateObjectByStr(courseWareInfo.TransDocumentInfo.Extension);
                    if (fileSaveInfo == null || !fileSaveInfo.TakeClassId.Equals(
                            historyCourseWareRecordViewModel.TakeClassLogId, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    historyCourseWareRecordViewModel.HistoryCourseWareItemViewModels.Add(
                        new HistoryCourseWareItemViewModel
                        {
                            CourseWareId = courseWareInfo.TransDocumentInfo.ID,
                            CourseWareName = courseWareInfo.TransDocumentInfo.Name,
                            IsDownLoad = courseWareInfo.IsDownLoad,
                            FileSaveInfo = courseWareInfo.LoaclFileInfo,
                            DocTrans = courseWareInfo.TransDocumentInfo
                        });
                }

                // Appended to the field, not to a local list, so repeated calls accumulate
                // entries.
                _historyCourseWareRecordViewModels.Add(historyCourseWareRecordViewModel);
            }
            return _historyCourseWareRecordViewModels;
        }
        /// <summary>
        /// Requests sessions with status Over for the current class. The list is replaced only when
        /// CommandWrapper invokes the success callback; otherwise an empty list is returned.
        /// </summary>
        private async Task<List<CourseItem>> GetCourseList()
        {
            List<CourseItem> courseItems = new List<CourseItem>();
            await CommandWrapper.Wrapper(async () =>
            {
                var responseData = await _courseService.GetCourseIteList(LiveGlobalInfoProvider.ClassId, CourseStatus.Over);
                return responseData;
            }, (model) =>
            {
                courseItems = model.Result;
            });
            return courseItems;
        }
        #endregion

        #region 帮助方法
        /// <summary>
        /// Builds an info popup and sends it on the UI thread through TokenLiveInfoPopup. If
        /// sending throws, the error is written to the log file with the time and the account
        /// phone, then rethrown.
        /// </summary>
        private void NotifyWithOutAction(LiveCommonMessageType messgeType, string message)
        {
            CommonMessageModel messgaeModel = new CommonMessageModel
            {
                CommonMessageType = messgeType,
                Message = message
            };
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    Messenger.Default.Send(new MessengerTransmissionModel { TransmissionData = messgaeModel }, ConfigurationHelper.TokenLiveInfoPopup);
                }
                catch (Exception e)
                {
                    FileOutput.WriteLog($"错误点1 时间：{System.DateTime.Now}\r\n 用户账号：{UserInfoProviderBase.CurrentUser.UserBaseInfo.phone} \r\n 错误消息：{e.Message} \r\n");
                    Console.WriteLine(e);
                    throw;
                }
            });

        }
        #endregion

        #endregion

        #endregion
    }
}
