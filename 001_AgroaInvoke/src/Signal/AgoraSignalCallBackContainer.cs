/*
 * Lets managed code receive signaling callbacks (login, channel join, channel messages, message
 * delivery, user attributes) from a second native container created in AgroaDll.dll. The
 * constructor obtains the container pointer. Each handler property stores its delegate in a field
 * and passes it, with that pointer, to a native registration function, and the native side can
 * later invoke it as a Cdecl function pointer. Unlike AgoraEventHandler, these setters do not
 * filter out null. Most string arguments reach the handlers together with a separate length
 * argument supplied by the native code.
 */
using System;
using System.Runtime.InteropServices;

namespace AgroaInvoke.Signal
{
    /// <summary>
    /// One instance owns one native signaling container. It must stay reachable while callbacks are
    /// expected, because its fields are what keep the registered delegates from being collected.
    /// </summary>
    public class AgoraSignalCallBackContainer
    {
        #region Fields
        /// <summary>
        /// These fields root the registered delegates. The function pointer handed to native code
        /// is valid only while its delegate is alive, so overwriting a field releases the managed
        /// reference to the previous handler.
        /// </summary>
        private LoginSuccessEvent _loginSuccessEventInstance;
        private LoginFailedEvent _loginFailedEventInstance;
        private LogEvent _logEventInstance;
        private ChannelJoinedEvent _channelJoinedEventInstance;
        private ChannelUserJoinedEvent _channelUserJoinedEventInstance;
        private ChannelJoinFailedEvent _channelJoinFailedEventInstance;
        private MessageChannelReceiveEvent _messageChannelReceiveEventInstance;
        private MessageSendSuccessEvent _messageSendSuccessEventInstance;
        private MessageSendErrorEvent _messageSendErrorEventInstance;
        private UserAttrAllResultEvent _userAttrAllResultEventInstance;
        #endregion

        #region DLLImport Methods
        /// <summary>
        /// Returns the pointer kept in SignalCallBackContainerPtr. Each registration import below
        /// takes it as its first argument and returns void, so no status is reported back to
        /// managed code.
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CreateSignalCallBackContainer")]
        private static extern IntPtr CreateSignalCallBackContainer();

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallLoginSuccessEvent")]
        private static extern void CallLoginSuccessEvent(IntPtr signalCallBackContainerPtr, LoginSuccessEvent loginSuccessEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallLoginFailedEvent")]
        private static extern void CallLoginFailedEvent(IntPtr signalCallBackContainerPtr, LoginFailedEvent loginSuccessEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallLogEvent")]
        private static extern void CallLogEvent(IntPtr signalCallBackContainerPtr, LogEvent loginSuccessEvent);

        /// <summary>
        /// The export name CallnChannelJoinedEvent must match the native symbol exactly. If the C#
        /// method is renamed, the EntryPoint string has to stay as it is.
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallnChannelJoinedEvent")]
        private static extern void CallnChannelJoinedEvent(IntPtr container, ChannelJoinedEvent channelJoinEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallChannelUserJoinedEvent")]
        private static extern void CallChannelUserJoinedEvent(IntPtr container, ChannelUserJoinedEvent channelUserJoinedEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallChannelJoinFailedEvent")]
        private static extern void CallChannelJoinFailedEvent(IntPtr container, ChannelJoinFailedEvent channelJoinFailedEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallMessageChannelReceive")]
        private static extern void CallMessageChannelReceive(IntPtr container, MessageChannelReceiveEvent messageChannelReceive);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallMessageSendSuccess")]
        private static extern void CallMessageSendSuccess(IntPtr container, MessageSendSuccessEvent messageSendSuccessEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallMessageSendError")]
        private static extern void CallMessageSendError(IntPtr container, MessageSendErrorEvent messageSendErrorEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallUserAttrAllResult")]
        private static extern void CallUserAttrAllResult(IntPtr container, UserAttrAllResultEvent messageSendErrorEvent);
        #endregion

        #region Properties
        ///  <summary>
        ///  事件回调容器的指针 只读
        ///  </summary>
        public IntPtr SignalCallBackContainerPtr { get; private set; }

        /// <summary>
        /// The constructor calls the native creation function once per instance, before any setter
        /// can be used. The returned pointer is stored as is, without a check.
        /// </summary>
        public AgoraSignalCallBackContainer()
        {
            SignalCallBackContainerPtr = CreateSignalCallBackContainer();
        }

        #endregion Properties

        #region Externel Invoke Properties
        /// <summary>
        /// The same pattern holds for each property below. The value is stored in the field first
        /// and registered afterwards, so the delegate is rooted before native code holds its
        /// pointer. There is no null check: assigning null clears the field and passes null to the
        /// native registration, and what happens next is decided on the native side.
        /// </summary>
        public LoginSuccessEvent LoginSuccessEventInstance
        {
            get
            {
                return _loginSuccessEventInstance;
            }
            set
            {
                _loginSuccessEventInstance = value;
                CallLoginSuccessEvent(SignalCallBackContainerPtr, _loginSuccessEventInstance);
            }
        }

        public LoginFailedEvent LoginFailedEventInstance
        {
            get
            {
                return _loginFailedEventInstance;
            }
            set
            {
                _loginFailedEventInstance = value;
                CallLoginFailedEvent(SignalCallBackContainerPtr, _loginFailedEventInstance);
            }
        }

        public LogEvent LogEventInstance
        {
            get
            {
                return _logEventInstance;
            }
            set
            {
                _logEventInstance = value;
                CallLogEvent(SignalCallBackContainerPtr, _logEventInstance);
            }
        }

        public ChannelJoinedEvent ChannelJoinedEventInstance
        {
            get
            {
                return _channelJoinedEventInstance;
            }
            set
            {
                _channelJoinedEventInstance = value;
                // This is the only setter whose import name carries the extra letter of its
                // export, CallnChannelJoinedEvent. The ChannelJoinedEvent it registers receives
                // the channel ID and its length.
                CallnChannelJoinedEvent(SignalCallBackContainerPtr, _channelJoinedEventInstance);
            }
        }

        public ChannelUserJoinedEvent ChannelUserJoinedEventInstance
        {
            get
            {
                return _channelUserJoinedEventInstance;
            }
            set
            {
                _channelUserJoinedEventInstance = value;
                CallChannelUserJoinedEvent(SignalCallBackContainerPtr, _channelUserJoinedEventInstance);
            }
        }

        public ChannelJoinFailedEvent ChannelJoinFailedEventInstance
        {
            get
            {
                return _channelJoinFailedEventInstance;
            }
            set
            {
                _channelJoinFailedEventInstance = value;
                CallChannelJoinFailedEvent(SignalCallBackContainerPtr, _channelJoinFailedEventInstance);
            }
        }

        public MessageChannelReceiveEvent MessageChannelReceiveEventInstance
        {
            get
            {
                return _messageChannelReceiveEventInstance;
            }
            set
            {
                _messageChannelReceiveEventInstance = value;
                // This registers the handler that gets channel messages. Its delegate has the
                // longest argument list in this class (seven arguments), so its declaration order
                // must match the native call exactly.
                CallMessageChannelReceive(SignalCallBackContainerPtr, _messageChannelReceiveEventInstance);
            }
        }

        public MessageSendSuccessEvent MessageSendSuccessEventInstance
        {
            get
            {
                return _messageSendSuccessEventInstance;
            }
            set
            {
                _messageSendSuccessEventInstance = value;
                CallMessageSendSuccess(SignalCallBackContainerPtr, _messageSendSuccessEventInstance);
            }
        }

        public MessageSendErrorEvent MessageSendErrorEventInstance
        {
            get
            {
                return _messageSendErrorEventInstance;
            }
            set
            {
                _messageSendErrorEventInstance = value;
                CallMessageSendError(SignalCallBackContainerPtr, _messageSendErrorEventInstance);
            }
        }

        public UserAttrAllResultEvent UserAttrAllResultEventInstance
        {
            get
            {
                return _userAttrAllResultEventInstance;
            }
            set
            {
                _userAttrAllResultEventInstance = value;
                // This is the last registration. It follows the same store-then-register order,
                // with a null value also passed through to the native side.
                CallUserAttrAllResult(SignalCallBackContainerPtr, _userAttrAllResultEventInstance);
            }
        }
        #endregion Externel Invoke Properties

        #region Delegate
        /// <summary>
        /// Each delegate is marked Cdecl to match the native caller's convention. The string
        /// parameters are built by the default marshaler, which reads each native string up to its
        /// terminating null. The paired uint size values are then handed to the handler unchanged
        /// and play no part in that conversion.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ChannelJoinFailedEvent(string channelID, uint channelID_size, int ecode);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ChannelJoinedEvent(string channelID, uint channelID_size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ChannelUserJoinedEvent(string account, uint account_size, uint uid);

        /// <summary>
        /// The text and txtSize arguments come from the native side; on the managed side, txt is
        /// already a separate managed string when the handler runs.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void LogEvent(string txt, uint txtSize);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void LoginFailedEvent(int ecode);

        /// <summary>
        /// This callback carries no strings, so it has no size pairs. The uid and fd arguments are
        /// passed through exactly as the native code supplies them.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void LoginSuccessEvent(uint uid, int fd);

        /// <summary>
        /// The arguments are matched by position: channel ID, account, uid, then message, with each
        /// string followed by its size. Reordering or dropping a parameter here would shift every
        /// later argument the native caller pushes.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void MessageChannelReceiveEvent(string channelID, uint channelID_size, string account, uint account_size, uint uid, string msg, uint msg_size);

        /// <summary>
        /// The failing message is identified by messageID and its length, followed by the error
        /// code the native side reports.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void MessageSendErrorEvent(string messageID, uint messageID_size, int ecode);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void MessageSendSuccessEvent(string messageID, uint messageID_size);

        /// <summary>
        /// Both account and value arrive as strings, each followed by its own length. A handler
        /// that needs the lengths must take them from these size arguments, not from the native
        /// buffers.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void UserAttrAllResultEvent(string account, uint account_size, string value, uint value_size);
        #endregion
    }
}
