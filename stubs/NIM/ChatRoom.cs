// Plain stand-in for the NIM SDK's chat room (NIMChatRoom): log-in with the ticket of
// NIM.Plugin.ChatRoom, sending, exit. A message sent to a room this client is in is
// acknowledged to SendMessageHandler and delivered to ReceiveMessageHandler, as the room's
// server relays it, with the sender's account, nick and icon of its log-in; callbacks come off
// the caller's thread.
using System.Collections.Concurrent;
using System.Collections.Generic;
using NIM;

namespace NIMChatRoom
{
    public enum NIMChatRoomLoginStep { kNIMChatRoomLoginStepInit, kNIMChatRoomLoginStepServerConnecting, kNIMChatRoomLoginStepRoomAuthOver }

    public enum NIMChatRoomExitReason { kNIMChatRoomExitReasonExit, kNIMChatRoomExitReasonKickByMultiSpot }

    public enum NIMChatRoomMsgType { kNIMChatRoomMsgTypeText = 0, kNIMChatRoomMsgTypeCustom = 100 }

    public class LoginData
    {
        public string Nick { get; set; }
        public string Icon { get; set; }
        public string Extension { get; set; }
    }

    public class ChatRoomInfo
    {
        public long RoomId { get; set; }
    }

    public class MemberInfo
    {
        public long RoomId { get; set; }
        public string AccountId { get; set; }
        public string Nick { get; set; }
        public string MemberIcon { get; set; }
    }

    public class Message
    {
        public long RoomId { get; set; }
        public string ClientMsgId { get; set; }
        public string SenderId { get; set; }
        public string SenderNickName { get; set; }
        public string SenderAvator { get; set; }
        public NIMChatRoomMsgType MessageType { get; set; }
        public string MessageAttachment { get; set; }
        public bool AntiSpamEnabled { get; set; }
    }

    public delegate void ChatRoomLoginDelegate(NIMChatRoomLoginStep loginStep, ResponseCode errorCode, ChatRoomInfo roomInfo, MemberInfo memberInfo);
    public delegate void ExitChatRoomDelegate(long roomId, ResponseCode errorCode, NIMChatRoomExitReason reason);
    public delegate void QueryMessageHistoryResultDelegate(long roomId, ResponseCode code, List<Message> messages);
    public delegate void GetRoomInfoDelegate(long roomId, ResponseCode code, ChatRoomInfo info);
    public delegate void UpdateRoomInfoDelegate(long roomId, ResponseCode code);
    public delegate void UpdateMyRoleDelegate(long roomId, ResponseCode code);

    public static class ChatRoomApi
    {
        public delegate void SendMessageDelegate(long roomId, ResponseCode code, Message message);
        public delegate void ReceiveMessageDelegate(long roomId, Message message);
        public delegate void ReceiveNotificationDelegate(long roomId, string notification);

        private static readonly ConcurrentDictionary<long, MemberInfo> Rooms = new ConcurrentDictionary<long, MemberInfo>();

        public static event ChatRoomLoginDelegate LoginHandler;
        public static event ExitChatRoomDelegate ExitHandler;
        public static event SendMessageDelegate SendMessageHandler;
        public static event ReceiveMessageDelegate ReceiveMessageHandler;
        public static event ReceiveNotificationDelegate ReceiveNotificationHandler;

        /// <summary>
        /// The jsonExtension argument is ignored, and the empty body sets nothing up in this stub.
        /// </summary>
        public static void Init(string jsonExtension = null) { }

        /// <summary>Enters the room with the ticket RequestLoginInfo issued for it.</summary>
        public static void Login(long roomId, string auth, LoginData loginData)
        {
            var ok = auth != null && auth.StartsWith(roomId + ":");
            var member = new MemberInfo { RoomId = roomId, AccountId = ok ? auth.Substring(auth.IndexOf(':') + 1) : null, Nick = loginData?.Nick, MemberIcon = loginData?.Icon };
            if (ok) Rooms[roomId] = member;
            ClientAPI.Later(() => LoginHandler?.Invoke(NIMChatRoomLoginStep.kNIMChatRoomLoginStepRoomAuthOver, ok ? ResponseCode.kNIMResSuccess : ResponseCode.kNIMResForbidden, new ChatRoomInfo { RoomId = roomId }, member));
        }

        public static void SendMessage(long roomId, Message message, string jsonExtension = null)
        {
            MemberInfo member;
            var ok = Rooms.TryGetValue(roomId, out member);
            message.RoomId = roomId;
            message.SenderId = member?.AccountId;
            message.SenderNickName = member?.Nick;
            message.SenderAvator = member?.MemberIcon;
            ClientAPI.Later(() =>
            {
                SendMessageHandler?.Invoke(roomId, ok ? ResponseCode.kNIMResSuccess : ResponseCode.kNIMResForbidden, message);
                if (ok) ReceiveMessageHandler?.Invoke(roomId, message);
            });
        }

        public static void Exit(long roomId, string jsonExtension = null)
        {
            MemberInfo member;
            Rooms.TryRemove(roomId, out member);
            ClientAPI.Later(() => ExitHandler?.Invoke(roomId, ResponseCode.kNIMResSuccess, NIMChatRoomExitReason.kNIMChatRoomExitReasonExit));
        }

        public static void Cleanup() => Rooms.Clear();

        /// <summary>
        /// This stub always answers with an empty list, whatever startTime and limit ask for,
        /// unlike the SDK's online query, which returns the messages the room's server has stored.
        /// </summary>
        public static void QueryMessageHistoryOnline(long roomId, long startTime, int limit, QueryMessageHistoryResultDelegate cb) =>
            ClientAPI.Later(() => cb?.Invoke(roomId, ResponseCode.kNIMResSuccess, new List<Message>()));

        /// <summary>
        /// Only RoomId is filled in here, unlike the SDK, which returns the room's details as its
        /// server holds them.
        /// </summary>
        public static void GetRoomInfo(long roomId, GetRoomInfoDelegate cb) =>
            ClientAPI.Later(() => cb?.Invoke(roomId, ResponseCode.kNIMResSuccess, new ChatRoomInfo { RoomId = roomId }));

        /// <summary>
        /// Success is reported, but info, notify and notifyExt are ignored and nothing about the
        /// room changes in this stub.
        /// </summary>
        public static void UpdateRoomInfo(long roomId, ChatRoomInfo info, UpdateRoomInfoDelegate cb, bool notify, string notifyExt) =>
            ClientAPI.Later(() => cb?.Invoke(roomId, ResponseCode.kNIMResSuccess));

        public static void UpdateMyRoleInfo(long roomId, MemberInfo info, UpdateMyRoleDelegate cb, bool notify, string notifyExt, string jsonExtension) =>
            ClientAPI.Later(() => cb?.Invoke(roomId, ResponseCode.kNIMResSuccess));
    }
}
