/*
 * Lets managed code receive events from the native container created in AgroaDll.dll. The
 * constructor asks the native side for a container pointer. Each handler property then stores the
 * delegate it is given in a backing field and hands that delegate, together with the pointer, to a
 * matching native registration function. The native side can afterwards call the delegate as a
 * Cdecl function pointer, with the arguments its delegate type declares. Handlers can only be
 * registered after construction, because every registration uses the pointer the constructor sets.
 */
using System;
using System.Runtime.InteropServices;

namespace AgroaInvoke
{
    /// <summary>
    /// One instance owns one native event container. The instance must stay reachable for as long
    /// as callbacks are expected, because its fields are the only references shown here that keep
    /// the registered delegates alive.
    /// </summary>
    public class AgoraEventHandler
    {
        #region Fields
        /// <summary>
        /// Besides serving the getters, these fields keep each registered delegate reachable. A
        /// function pointer that the marshaler creates for a delegate stays valid only while that
        /// delegate is not collected, so these references must outlive any native call to it.
        /// </summary>
        private ApiCallExecutedEvent _apiCallExecutedEventInstance;
        private ErrorEvent _errorEventInstance;
        private FirstRemoteVideoDecodedEvent _firstRemoteVideoDecodedInstance;
        private JoinChannelSuccessEvent _joinChannelSuccessInstance;
        private UserJoinedEvent _userJoinedEvent;
        private UserOfflineEvent _userOfflineEvent;
        private LastmileQualityEvent _lastmileQualityEvent;
        private AudioVolumeIndicationEvent _audioVolumeIndicationEvent;
        private ConnectionInterruptedEvent _connectionInterruptedEvent;
        private ConnectionLostEvent _connectionLostEvent;
        private RejoinChannelSuccessEvent _rejoinChannelSuccessEvent;
        #endregion Fields

        #region DLLImport
        /// <summary>
        /// Returns the native container pointer that the constructor stores in EventContainer.
        /// Every registration import below takes that pointer as its first argument.
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CreateEventContainer")]
        private static extern IntPtr CreateEventContainer();

        /// <summary>
        /// Each registration import takes the container pointer and a delegate, and the marshaler
        /// converts the delegate into a native function pointer. The EntryPoint strings, not the C#
        /// method names, decide which native export is bound.
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallSetApiCallExecutedEvent")]
        private static extern int CallSetApiCallExecutedEvent(IntPtr eventContainer, ApiCallExecutedEvent apiCallExecutedEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallSetErrorEvent")]
        private static extern int CallSetErrorEvent(IntPtr eventContainer, ErrorEvent apiCallExecutedEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallFirstRemoteVideoDecodedEvent")]
        private static extern int CallFirstRemoteVideoDecodedEvent(IntPtr eventContainer, FirstRemoteVideoDecodedEvent firstRemoteVideoDecodedEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallJoinChannelSuccessEvent")]
        private static extern int CallJoinChannelSuccessEvent(IntPtr eventContainer, JoinChannelSuccessEvent joinChannelSuccessEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallOnUserJoined")]
        private static extern int CallOnUserJoined(IntPtr eventContainer, UserJoinedEvent userJoinedEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallOnUserOffline")]
        private static extern int CallOnUserOffline(IntPtr eventContainer, UserOfflineEvent userOfflineEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallOnLastmileQuality")]
        private static extern int CallOnLastmileQuality(IntPtr eventContainer, LastmileQualityEvent lastmileQualityEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallAudioVolumeIndication")]
        private static extern int CallAudioVolumeIndication(IntPtr eventContainer, AudioVolumeIndicationEvent audioVolumeIndicationEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallConnectionInterrupted")]
        private static extern int CallConnectionInterrupted(IntPtr eventContainer, ConnectionInterruptedEvent connectionInterruptedEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallConnectionLost")]
        private static extern int CallConnectionLost(IntPtr eventContainer, ConnectionLostEvent connectionLostEvent);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CallRejoinChannelSuccess")]
        private static extern int CallRejoinChannelSuccess(IntPtr eventContainer, RejoinChannelSuccessEvent rejoinChannelSuccessEvent);
        #endregion

        #region Properties
        ///  <summary>
        ///  事件回调容器的指针 只读
        ///  </summary>
        public IntPtr EventContainer { get; private set; }
        #endregion Properties

        #region Externel Invoke Properties
        /// <summary>
        /// The same pattern holds for every handler property below. A null value is ignored, so the
        /// previously registered handler stays in the field and on the native side, and these
        /// setters offer no way to unregister. A non-null value is stored in the field first and
        /// only then passed to native code, so the delegate is already rooted when native code
        /// receives its pointer.
        /// </summary>
        public ApiCallExecutedEvent ApiCallExecutedEventInstance
        {
            get
            {
                return _apiCallExecutedEventInstance;
            }
            set
            {
                if (value != null)
                {
                    _apiCallExecutedEventInstance = value;
                    CallSetApiCallExecutedEvent(EventContainer, _apiCallExecutedEventInstance);
                }
            }
        }

        public ErrorEvent ErrorEventInstance
        {
            get
            {
                return _errorEventInstance;
            }
            set
            {
                if (value != null)
                {
                    _errorEventInstance = value;
                    CallSetErrorEvent(EventContainer, _errorEventInstance);
                }
            }
        }
        /// <summary>
        /// Some property, field and import names differ here (for example
        /// FirstRemoteVideoDecodedInstance calls CallFirstRemoteVideoDecodedEvent). Match setters
        /// to native functions through the EntryPoint strings in the import region.
        /// </summary>
        public FirstRemoteVideoDecodedEvent FirstRemoteVideoDecodedInstance
        {
            get
            {
                return _firstRemoteVideoDecodedInstance;
            }
            set
            {
                if (value != null)
                {
                    _firstRemoteVideoDecodedInstance = value;
                    CallFirstRemoteVideoDecodedEvent(EventContainer, _firstRemoteVideoDecodedInstance);
                }
            }
        }

        public JoinChannelSuccessEvent JoinChannelSuccessInstance
        {
            get
            {
                return _joinChannelSuccessInstance;
            }
            set
            {
                if (value != null)
                {
                    _joinChannelSuccessInstance = value;
                    CallJoinChannelSuccessEvent(EventContainer, _joinChannelSuccessInstance);
                }
            }
        }

        public UserJoinedEvent UserJoinedInstance
        {
            get
            {
                return _userJoinedEvent;
            }
            set
            {
                if (value != null)
                {
                    _userJoinedEvent = value;
                    // Registers through the native export named CallOnUserJoined. After a
                    // replacement, the earlier delegate is no longer referenced by this field.
                    CallOnUserJoined(EventContainer, _userJoinedEvent);
                }
            }
        }

        public UserOfflineEvent UserOfflineInstance
        {
            get
            {
                return _userOfflineEvent;
            }
            set
            {
                if (value != null)
                {
                    _userOfflineEvent = value;
                    CallOnUserOffline(EventContainer, _userOfflineEvent);
                }
            }
        }

        public LastmileQualityEvent LastmileQualityEventInstance
        {
            get
            {
                return _lastmileQualityEvent;
            }
            set
            {
                if (value != null)
                {
                    _lastmileQualityEvent = value;
                    CallOnLastmileQuality(EventContainer, _lastmileQualityEvent);
                }
            }
        }
        /// <summary>
        /// The handler for this property receives speaker data as a raw pointer plus a count, not
        /// as a managed array; see the AudioVolumeIndicationEvent delegate below.
        /// </summary>
        public AudioVolumeIndicationEvent AudioVolumeIndicationEventInstance
        {
            get
            {
                return _audioVolumeIndicationEvent;
            }
            set
            {
                if (value != null)
                {
                    _audioVolumeIndicationEvent = value;
                    CallAudioVolumeIndication(EventContainer, _audioVolumeIndicationEvent);
                }
            }
        }

        public ConnectionInterruptedEvent ConnectionInterruptedEventInstance
        {
            get
            {
                return _connectionInterruptedEvent;
            }
            set
            {
                if (value != null)
                {
                    _connectionInterruptedEvent = value;
                    CallConnectionInterrupted(EventContainer, _connectionInterruptedEvent);
                }
            }
        }
        public ConnectionLostEvent ConnectionLostEventInstance
        {
            get
            {
                return _connectionLostEvent;
            }
            set
            {
                if (value != null)
                {
                    _connectionLostEvent = value;
                    CallConnectionLost(EventContainer, _connectionLostEvent);
                }
            }
        }
        public RejoinChannelSuccessEvent RejoinChannelSuccessEventInstance
        {
            get
            {
                return _rejoinChannelSuccessEvent;
            }
            set
            {
                if (value != null)
                {
                    _rejoinChannelSuccessEvent = value;
                    CallRejoinChannelSuccess(EventContainer, _rejoinChannelSuccessEvent);
                }
            }
        }
        #endregion Externel Invoke Properties

        #region Ctor
        /// <summary>
        /// The native creation call runs exactly once per instance, before any setter can run. The
        /// returned pointer is stored without a managed check and is passed to every later
        /// registration.
        /// </summary>
        public AgoraEventHandler()
        {
            EventContainer = CreateEventContainer();
        }
        #endregion Ctor

        #region BackCall Delegate
        /// <summary>
        /// Each delegate type is marked Cdecl so that the function pointer the marshaler produces
        /// uses the same calling convention as the native caller. A mismatch would unbalance the
        /// stack on every callback.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ApiCallExecutedEvent(string apiName, int errcode);

        /// <summary>
        /// The speakers arrive as an IntPtr with speakerNumber entries rather than as a marshaled
        /// array. A handler must read those entries itself from the pointer, using the native
        /// layout of one entry, and must use the count to avoid reading past the end.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void AudioVolumeIndicationEvent(IntPtr speeaker, uint speakerNumber, int totalVolume);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ConnectionInterruptedEvent();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ConnectionLostEvent();

        /// <summary>
        /// The msg argument is converted by the default string marshaler into a new managed string
        /// before the handler runs. The handler does not receive the native buffer itself.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ErrorEvent(int err, string msg);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void FirstRemoteVideoDecodedEvent(uint uid, int width, int height, int elapsed);

        /// <summary>
        /// This signature is identical to RejoinChannelSuccessEvent. They are still distinct
        /// delegate types, so a method group can be assigned to either property, but a delegate
        /// instance of one type cannot be assigned to the other without wrapping it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void JoinChannelSuccessEvent(string channel, uint uid, int elapsed);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void LastmileQualityEvent(int quality);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RejoinChannelSuccessEvent(string channel, uint uid, int elapsed);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void UserJoinedEvent(uint uid, int elapsed);

        /// <summary>
        /// The reason is passed across the boundary as the underlying integer of the enum, so the
        /// enum's values must stay aligned with the codes the native side sends.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void UserOfflineEvent(uint uid, USER_OFFLINE_REASON_TYPE reason);
        #endregion
    }
}
