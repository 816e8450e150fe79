/*
 * Wraps a native signalling engine exported by AgroaDll.dll behind managed calls. The constructor
 * creates the native instance from the app id, creates a callback container and registers its
 * pointer with that instance, then runs CallStart on a thread-pool task. Every later method passes
 * the stored handle and each string with an explicit size argument, mostly the Encoding.Default
 * byte count. None of the methods return data. ReleaseEngine stops the engine and zeroes the
 * handle, so later calls pass IntPtr.Zero.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using MiroVan.CommonHelper.TypeReflector;

namespace AgroaInvoke.Signal
{
    /// <summary>
    /// Signal引擎。
    /// </summary>
    public class AgoraSignalEngine
    {
        #region Dll
        /// <summary>
        /// Returns the opaque native engine handle that every other import here takes as its first
        /// argument.
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        static extern IntPtr CreateAgoraSignalInstance([MarshalAs(UnmanagedType.LPStr)] string vendorId, UIntPtr vendorIdSize);

        /// <summary>
        /// Hands the container's native pointer to an engine; the returned pointer is stored in
        /// _agoraSignalEvent.
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        static extern IntPtr CallAgoraRegisterCallBack(IntPtr agoraSignalEngine, IntPtr agoraSignalCallBackContainer);



        /// <summary>
        /// Strings go as ANSI C strings, each followed by its size; CallLogin2 below adds a retry
        /// interval in seconds and a retry count.
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern void CallLogin(IntPtr agoraSignalEngine, [MarshalAs(UnmanagedType.LPStr)] string vendorId, UIntPtr vendorID_size,
            [MarshalAs(UnmanagedType.LPStr)] string account, UIntPtr account_size,
            [MarshalAs(UnmanagedType.LPStr)] string token, UIntPtr token_size, UInt32 uid,
            [MarshalAs(UnmanagedType.LPStr)] string deviceID, UIntPtr deviceID_size);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern void CallLogin2(IntPtr agoraSignalEngine, [MarshalAs(UnmanagedType.LPStr)] string vendorId, UIntPtr vendorID_size,
            [MarshalAs(UnmanagedType.LPStr)] string account, UIntPtr account_size,
            [MarshalAs(UnmanagedType.LPStr)] string token, UIntPtr token_size, UInt32 uid,
            [MarshalAs(UnmanagedType.LPStr)] string deviceID, UIntPtr deviceID_size, int retry_time_in_s, int retry_count);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern void Calllogout(IntPtr agoraSignalEngine);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern void CallStart(IntPtr agoraSignalEngine);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern void CallchannelJoin(IntPtr agoraSignalEngine, [MarshalAs(UnmanagedType.LPStr)] string channelID, UIntPtr channelID_size);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern void CallmessageChannelSend(IntPtr agoraSignalEngine, [MarshalAs(UnmanagedType.LPStr)] string channelID, UIntPtr channelID_size, [MarshalAs(UnmanagedType.LPStr)] string msg, UIntPtr msg_size, [MarshalAs(UnmanagedType.LPStr)] string msgID, UIntPtr msgID_size);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern void CallsetAttr(IntPtr agoraSignalEngine,
   [MarshalAs(UnmanagedType.LPStr)] string name, UIntPtr name_size,
   [MarshalAs(UnmanagedType.LPStr)] string value, UIntPtr value_size);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern void CallgetUserAttrAll(IntPtr agoraSignalEngine,
  [MarshalAs(UnmanagedType.LPStr)] string account, UIntPtr account_size);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern void ReleaseCallbackContainer(IntPtr callBackContainer);


        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        static extern void CallStop(IntPtr signalEngine);


        #endregion
        #region Property
        /// <summary>
        /// Created in the constructor; the pointer registered with the native engine is the one
        /// from that instance, even if a subclass later replaces this property.
        /// </summary>
        public AgoraSignalCallBackContainer AgoraSignalCallBackContainer { get; protected set; }
        #endregion
        /// <summary>
        /// Passed to Task.Run for the engine loop; under Task.Run semantics, a token only prevents
        /// the task from starting and does not stop CallStart once it is running.
        /// </summary>
        CancellationTokenSource _cancellationToken = new CancellationTokenSource();

        /// <summary>
        /// Not readonly because ReleaseEngine clears it to IntPtr.Zero.
        /// </summary>
        private IntPtr _agoraSignalEngine;
        private readonly IntPtr _agoraSignalEvent;
        /// <summary>
        /// Kept because both login calls send the app id again.
        /// </summary>
        private readonly string _appId;
        /// <summary>
        /// 引擎线程
        /// </summary>
        private Task _task;

        /// <summary>
        /// 初始化信令
        /// </summary>
        /// <param name="appId">Agora实时消息ID</param>
        public AgoraSignalEngine(string appId)
        {
            _appId = appId;
            // The size here is appId.Length, a character count rather than a byte count.
            _agoraSignalEngine = CreateAgoraSignalInstance(appId, (UIntPtr)appId.Length);
            AgoraSignalCallBackContainer = new AgoraSignalCallBackContainer();
            // Order matters: the native instance must exist before callbacks are registered, and
            // the container must exist before its pointer is read.
            _agoraSignalEvent = CallAgoraRegisterCallBack(_agoraSignalEngine, AgoraSignalCallBackContainer.SignalCallBackContainerPtr);
            // Runs CallStart on a thread-pool thread so the constructor does not wait for it to
            // return.
            _task = Task.Run(() =>
            {
                CallStart(_agoraSignalEngine);
            }, _cancellationToken.Token);
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="account">账号</param>
        /// <param name="token">Token</param>
        public void Login(string account, string token)
        {
            // Sends uid 0 and an empty device id with size 0. The account size is its
            // Encoding.Default byte count, so a two-character account counts as 4 on a code page
            // that uses two bytes per character.
            CallLogin(_agoraSignalEngine, _appId, (UIntPtr)_appId.Length, account, (UIntPtr)Encoding.Default.GetByteCount(account), token, (UIntPtr)token.Length, 0, "", (UIntPtr)0);
        }
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="account">账号</param>
        /// <param name="token">Token</param>
        /// <param name="retryTime">重试时间</param>
        /// <param name="retryCount">重试次数</param>
        public void Login(string account, string token, int retryTime, int retryCount)
        {
            // Same as the other Login, with retryTime and retryCount passed to the native call
            // without checks.
            CallLogin2(_agoraSignalEngine, _appId, (UIntPtr)_appId.Length, account, (UIntPtr)Encoding.Default.GetByteCount(account), token, (UIntPtr)token.Length, 0, "", (UIntPtr)0, retryTime, retryCount);
        }
        public void ChannelJoin(string channelName)
        {
            // The channel name size is its byte count under Encoding.Default.
            CallchannelJoin(_agoraSignalEngine, channelName, (UIntPtr)Encoding.Default.GetByteCount(channelName));
        }
        /// <summary>
        /// 发送channel消息
        /// </summary>
        /// <param name="channelName">频道</param>
        /// <param name="msg">消息内容</param>
        /// <param name="msgID">消息ID</param>
        public void MessageChannelSend(string channelName, string msg, string msgID)
        {
            CallmessageChannelSend(_agoraSignalEngine, channelName, (UIntPtr)Encoding.Default.GetByteCount(channelName), msg, (UIntPtr)Encoding.Default.GetByteCount(msg), msgID, (UIntPtr)Encoding.Default.GetByteCount(msgID));
        }
        /// <summary>
        /// 设置属性
        /// </summary>
        /// <param name="name">属性名，长度小于256</param>
        /// <param name="value">属性值，长度小于128</param>
        public void SetAttr(string name, string value)
        {
            // The name limit uses the character count and the value limit uses the byte count. A
            // 255-character name passes, but a value of 64 two-byte characters is 128 bytes and is
            // rejected.
            if (name.Length >= 256 || Encoding.Default.GetByteCount(value) >= 128)
            {
                throw new ArgumentException("参数长度过长。");
            }
            // Both sizes are byte counts, unlike the character-count check on name above.
            CallsetAttr(_agoraSignalEngine, name, (UIntPtr)Encoding.Default.GetByteCount(name), value, (UIntPtr)Encoding.Default.GetByteCount(value));
        }
        /// <summary>
        /// 获取用户属性
        /// </summary>
        /// <param name="account">用户账户</param>
        public void GetUserAttrAll(string account)
        {
            // Returns nothing.
            CallgetUserAttrAll(_agoraSignalEngine, account, (UIntPtr)Encoding.Default.GetByteCount(account));
        }
        /// <summary>
        /// 释放引擎
        /// </summary>
        public void ReleaseEngine()
        {
            // After this the handle is zero, so any later call, including a second ReleaseEngine,
            // passes IntPtr.Zero to native code.
            CallStop(_agoraSignalEngine);
            _agoraSignalEngine = IntPtr.Zero;
        }
        /// <summary>
        /// 设置属性
        /// </summary>
        /// <typeparam name="T">属性类型</typeparam>
        /// <param name="obj">属性</param>
        public void SetAttr<T>(T obj)
        {
            // Reflects on the compile-time type T, not on the runtime type of obj.
            var type = typeof(T);
            var typeContent = new TypeContent(type);
            var propertyInfos=  typeContent.GetPropertyInfos(type);
            foreach (var item in propertyInfos)
            {
                // Each property becomes a separate SetAttr call with the same length limits. A
                // property that is too long throws only after the earlier properties have been
                // sent, and a null value is sent as an empty string by Convert.ToString.
                SetAttr(item.Name, Convert.ToString(item.GetValue(obj)));
            }
        }
        public void Logout()
        {
            // Only logs out: the engine handle stays set, so Login can be called again.
            Calllogout(_agoraSignalEngine);
        }
    }
}
