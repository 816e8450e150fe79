/*
 * Wraps a native real-time audio and video engine exported by AgroaDll.dll in a disposable managed
 * class, turning nearly every public method into one P/Invoke call that receives a native pointer
 * and returns the native int status unchanged. The constructor creates the engine and a native
 * event handler bound to the container of an AgoraEventHandler. Initialize then hands both to the
 * engine together with the stored app id. Audio device calls go through a second native object,
 * the audio device manager, which is fetched lazily on first use and cached in one field. Device
 * listings are read from native collections that are released after reading. Dispose releases the
 * cached manager first, then the engine together with its event handler, and guards against
 * running twice.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using MiroVan.CommonHelper;
namespace AgroaInvoke
{
    /// <summary>
    /// Owns up to three native pointers at once: the engine, the event handler and the lazily
    /// fetched audio device manager. Only Dispose and ReleaseAudioManagerIntptr give any of them
    /// back.
    /// </summary>
    public class AgoraEngine : IDisposable
    {
        /// <summary>
        /// Engine pointer returned by CalldCeateAgoraRtcEngine in the constructor. Engine-level
        /// calls pass it as their first argument, and Dispose hands it to DisposeEngine only when
        /// both it and the event handler are non-zero.
        /// </summary>
        private readonly IntPtr _rtcEngine;
        /// <summary>
        /// Holds the same pointer as _rtcEngine, assigned directly in the constructor. Only
        /// SetVideoProfileEx passes it, so both fields have to be kept in step if the engine
        /// pointer assignment is ever changed.
        /// </summary>
        private readonly IntPtr _rtcEngineEx;
        /// <summary>
        /// 事件回调指针
        /// </summary>
        private readonly IntPtr _eventHandler;
        /// <summary>
        /// agraa转程序回调对象，托管方使用此回调
        /// </summary>
        public AgoraEventHandler AgroaEventHandler { get; private set; }
        /// <summary>
        /// appId
        /// </summary>
        private readonly string _appId;
        /// <summary>
        /// Cached audio device manager pointer. IntPtr.Zero means none has been fetched yet or it
        /// was already released, and both the lazy getter and Dispose test for that value.
        /// </summary>
        private IntPtr _audioDeviceManager;
        /// <summary>
        /// Set by the first Dispose call, so a second call returns early instead of releasing the
        /// same native objects again.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Every audio device method reads this property rather than the field, so the first such
        /// call triggers the fetch from the engine as a side effect.
        /// </summary>
        public IntPtr AudioDeviceManager
        {
            get
            {
                // Unsynchronized fast check: when a manager is already cached, the getter returns
                // it without taking the lock.
                if (_audioDeviceManager == IntPtr.Zero)
                {
                    // Reached only when the cache looks empty; the synchronized method repeats the
                    // check under the lock.
                    SetAudioDeviceManager();
                }
                return _audioDeviceManager;
            }
            // The public setter replaces the cached pointer without releasing the old one.
            // Anything held before has to be released separately, as ReleaseAudioManagerIntptr
            // does before writing zero here.
            set => _audioDeviceManager = value;
        }

        /// <summary>
        /// SetAudioDeviceManager
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void SetAudioDeviceManager()
        {
            // Second check under the lock that MethodImplOptions.Synchronized takes on this
            // instance. If two threads both saw zero in the getter, the thread that enters second
            // finds the pointer already set and does not fetch again.
            if (_audioDeviceManager == IntPtr.Zero)
            {
                // The manager is obtained from _rtcEngine. A zero result leaves the cache empty,
                // so the next property read tries again.
                _audioDeviceManager = CallGetAudioDeviceManager(_rtcEngine);
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="appId"></param>
        public AgoraEngine(string appId)
        {
            // The app id is only stored here; it reaches native code when Initialize is called.
            _appId = appId;
            //创建rtc对象
            _rtcEngine = CalldCeateAgoraRtcEngine();
            _rtcEngineEx = _rtcEngine;
            // The managed handler is created before the native one because CreateRtcEventHandler
            // is given its EventContainer. The same container is passed again to DisposeEngine
            // during Dispose.
            AgroaEventHandler = new AgoraEventHandler();
            //创建事件对象
            _eventHandler = CreateRtcEventHandler(AgroaEventHandler.EventContainer);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public int Initialize()
        {
            // The constructor does not call this, so it runs only when a caller invokes it after
            // construction. It passes the engine, the event handler made in the constructor and
            // the app id marshaled as an ANSI string, and returns the native status.
            return CallInitialize(_rtcEngine, _eventHandler, _appId);
        }

        /// <summary>
        /// 设置频道模式
        /// </summary>
        public int SetChannelProfile(CHANNEL_PROFILE_TYPE profileType)
        {
            // The enum is cast to int because this import takes the profile as a plain int. The
            // other enum parameters in this class are passed as their enum types.
            return CallSetChannelProfile(_rtcEngine, (int)profileType);
        }

        /// <summary>
        /// 设置本地视频显示画布
        /// </summary>
        public int SetupLocalVideo(IntPtr view, RenderMode renderMode, uint uid)
        {
            // view is a native window handle passed through unchecked together with uid; the
            // returned int is the native status.
            return CallSetupLocalVideo(_rtcEngine, view, renderMode, uid);
        }

        /// <summary>
        ///  NUI自动入会
        /// </summary>
        public int JoinChannel(string channelKey, string channel, string info, uint uid)
        {
            // The import marshals all three strings as ANSI (LPStr), and uid passes through as an
            // unsigned 32-bit value.
            return CallJoinChannel(_rtcEngine, channelKey, channel, info, uid);
        }

        /// <summary>
        /// 启动视频
        /// </summary>
        public int EnableVideo()
        {
            return CallEnableVideo(_rtcEngine);
        }

        /// <summary>
        /// 设置视频配置
        /// </summary>
        public int SetVideoProfile(VIDEO_PROFILE_TYPE profile, bool swapWidthAndHeight)
        {
            return CallSetVideoProfile(_rtcEngine, profile, swapWidthAndHeight);
        }

        /// <summary>
        /// 开启预览
        /// </summary>
        /// <returns></returns>
        public int StartPreview()
        {
            return CallStartPreview(_rtcEngine);
        }

        /// <summary>
        /// 设置远程视频显示窗口
        /// </summary>
        public int SetupRemoteVideo(IntPtr view, RenderMode renderMode, uint uid)
        {
            return CallSetupRemoteVideo(_rtcEngine, view, renderMode, uid);
        }

        /// <summary>
        /// 设置直播场景下的用户角色，如主播还是观众
        /// </summary>
        public int SetClientRole(CLIENT_ROLE_TYPE role, string permissionKey = null)
        {
            // permissionKey defaults to null and is marshaled as LPStr, so a null string reaches
            // native code as a null pointer.
            return CallSetClientRole(_rtcEngine, role, permissionKey);
        }

        /// <summary>
        /// 关闭视频
        /// </summary>
        public int DisableVideo()
        {
            return CallDisableVideo(_rtcEngine);
        }

        /// <summary>
        /// 关闭视频预览
        /// </summary>
        public int StopPreview()
        {
            return CallStopPreview(_rtcEngine);
        }

        /// <summary>
        /// 离开频道
        /// </summary>
        public int LeaveChannel()
        {
            return CallLeaveChannel(_rtcEngine);
        }

        /// <summary>
        /// 启动屏幕共享.
        /// </summary>
        public int StartScreenCapture(IntPtr windId)
        {
            // windId is forwarded unchecked as the import's windowId argument.
            return CallStartScreenCapture(_rtcEngine, windId);
        }

        /// <summary>
        /// 关闭屏幕共享.
        /// </summary>
        public int StopScreenCapture()
        {
            return CallStopScreenCapture(_rtcEngine);
        }

        /// <summary>
        /// 停止/恢复向视频网络端发送本地音频音频流
        /// </summary>
        public int MuteLocalAudioStream(bool mute)
        {
            // The bool is marshaled with the default P/Invoke rule as a 4-byte Win32 BOOL; the
            // same holds for the other mute and enable flags below.
            return CallMuteLocalAudioStream(_rtcEngine, mute);
        }

        /// <summary>
        /// 停止/恢复订阅(远端)指定的音频流
        /// </summary>
        public int MuteRemoteAudioStream(uint uid, bool mute)
        {
            // uid selects the remote user and is forwarded without any check that the user is
            // present.
            return CallMuteRemoteAudioStream(_rtcEngine, uid, mute);
        }

        /// <summary>
        /// 停止/恢复向视频网络端发送本地视频音频流
        /// </summary>
        public int MuteLocalVideoStream(bool mute)
        {
            return CallMuteLocalVideoStream(_rtcEngine, mute);
        }

        /// <summary>
        /// 停止/恢复订阅(远端)指定的视频流
        /// </summary>
        public int MuteRemoteVideoStream(uint uid, bool mute)
        {
            return CallMuteRemoteVideoStream(_rtcEngine, uid, mute);
        }

        /// <summary>
        /// 开启双流模式，在双流模式下，您可以同时订阅视频大流和小流，并可以通过 API 接口实时地在大小流之间切换。
        /// 如果发布端没有开启双流模式，则开启该模式后自动获得大小流。
        /// 如果发布端已开启双流模式，则无需再次开启。
        /// </summary>
        public int EnableDualStreamMode(bool enable)
        {
            // The flag is forwarded directly, so passing false goes through the same entry point
            // as enabling.
            return CallEnableDualStreamMode(_rtcEngine, enable);
        }

        /// <summary>
        /// 设置直播视频属性扩展接口
        /// </summary>
        /// <param name="width">视频宽度</param>
        /// <param name="height">视频高度</param>
        /// <param name="frameRate">帧率</param>
        /// <param name="bitrate">码率</param>
        /// <returns>0成功小于0失败</returns>
        public int SetVideoProfileEx(int width, int height, int frameRate,int bitrate)
        {
            // This is the only call that passes _rtcEngineEx. The values pass through unchecked,
            // so 640, 360, 15 and 400 arrive at native code as given. Per the doc comment, 0 means
            // success and a negative value means failure.
            return CallSetVideoProfileEx(_rtcEngineEx,width, height, frameRate, bitrate);
        }

        /// <summary>
        /// 启用网络检测功能。本功能提供频道外网络质量的当前状态
        /// </summary>
        /// <returns></returns>
        public int EnableLastmileTest()
        {
            // The import names its parameter engineEx but receives _rtcEngine; since both fields
            // hold the same pointer, the call gets the same engine either way.
            return CallEnableLastmileTest(_rtcEngine);
        }

        /// <summary>
        /// 禁用网络检测功能。
        /// </summary>
        public int DisableLastmileTest()
        {
            return CallDisableLastmileTest(_rtcEngine);
        }

        /// <summary>
        /// 获取当前的播放设备
        /// </summary>
        public Dictionary<string, string> GetPlaybackDevice()
        {
            // Maps device id to device name. The dictionary stays empty when enumeration returns
            // zero, so callers cannot tell "no devices" from a failed enumeration.
            var playBackDevice = new Dictionary<string, string>();
            // Reading AudioDeviceManager here may fetch and cache the manager as a side effect.
            var deviceCollectionPtr = CallEnumeratePlaybackDevices(AudioDeviceManager);
            if (deviceCollectionPtr != IntPtr.Zero)
            {
                // The count is unsigned, so a count of 0 skips the loop and the collection is
                // still released below.
                var count = CallGetPlayDeviceCount(deviceCollectionPtr);
                for (uint i = 0; i < count; i++)
                {
                    // Fresh 512-character buffers are made on each pass. With StringBuilder and
                    // LPStr, native code receives a buffer sized from this capacity, and the text
                    // is copied back after the call.
                    var deviceNameStringBuilder = new StringBuilder(512);
                    var deviceIdStringBuilder = new StringBuilder(512);
                    // A false return ends the loop early and keeps the entries already read; the
                    // collection is still released below.
                    if (!CallGetPlayDevice(deviceCollectionPtr, i, deviceNameStringBuilder, deviceIdStringBuilder))
                    {
                        break;
                    }

                    // The id is stored as native code wrote it, while the name goes through
                    // Utils.Utf8ToUnicode. Dictionary.Add throws ArgumentException if two entries
                    // report the same id, and that exception leaves the method before the release
                    // call below.
                    playBackDevice.Add(deviceIdStringBuilder.ToString(),
                        Utils.Utf8ToUnicode(deviceNameStringBuilder.ToString()));
                }

                // Releases the collection only when enumeration returned one; the pointer is not
                // used after this.
                CallReleasePlayDeviceCollection(deviceCollectionPtr);
            }
            return playBackDevice;
        }

        /// <summary>
        /// 获取当前录音设备
        /// </summary>
        public Dictionary<string, string> GetRecordingDevice()
        {
            // Same shape as GetPlaybackDevice, but the collection comes from
            // CallEnumerateRecordingDevices. Counting, item reads and release use the same
            // collection functions as playback.
            var playBackDevice = new Dictionary<string, string>();
            var deviceCollectionPtr = CallEnumerateRecordingDevices(AudioDeviceManager);
            if (deviceCollectionPtr != IntPtr.Zero)
            {
                // A count of 0 skips the loop and goes straight to the release below.
                var count = CallGetPlayDeviceCount(deviceCollectionPtr);
                for (uint i = 0; i < count; i++)
                {
                    var deviceNameStringBuilder = new StringBuilder(512);
                    var deviceIdStringBuilder = new StringBuilder(512);
                    // A false return stops the loop and keeps the devices read so far.
                    if (!CallGetPlayDevice(deviceCollectionPtr, i, deviceNameStringBuilder, deviceIdStringBuilder))
                    {
                        break;
                    }

                    // The id is the key, as above, so a repeated id throws from Add.
                    playBackDevice.Add(deviceIdStringBuilder.ToString(), Utils.Utf8ToUnicode(deviceNameStringBuilder.ToString()));
                }

                // Each collection returned by CallEnumerateRecordingDevices is released here once
                // reading ends normally.
                CallReleasePlayDeviceCollection(deviceCollectionPtr);
            }
            return playBackDevice;
        }

        /// <summary>
        /// 获取播放设备
        /// </summary>
        public string GetCurrentPlayBackDevice()
        {
            // The id is written into a 512-character buffer. The native status is not checked, and
            // the method returns whatever text the buffer holds afterwards.
            var deviceId = new StringBuilder(512);
            CallGetPlaybackDevice(AudioDeviceManager, deviceId);
            return deviceId.ToString();
        }

        /// <summary>
        /// GetPlayBackDeviceVolumn
        /// </summary>
        public int GetPlayBackDeviceVolumn()
        {
            // -1 is the starting value, so if the native call leaves it unwritten the caller gets
            // -1. The native status itself is ignored.
            var volume = -1;
            CallGetPlaybackDeviceVolume(AudioDeviceManager, ref volume);
            return volume;
        }

        /// <summary>
        /// 获取当前录音设备
        /// </summary>
        public string GetCurrentRecordingDevice()
        {
            // Same pattern as GetCurrentPlayBackDevice: the native status is dropped and the
            // buffer text is returned.
            var deviceId = new StringBuilder(512);
            CallGetRecordingDevice(AudioDeviceManager, deviceId);
            return deviceId.ToString();
        }

        /// <summary>
        /// 获取录音音量
        /// </summary>
        public int GetRecordingDeviceVolumn()
        {
            // Starts at -1 so an unwritten value comes back as -1; the native status is ignored.
            var volume = -1;
            CallGetRecordingDeviceVolume(AudioDeviceManager, ref volume);
            return volume;
        }

        /// <summary>
        /// SetPlaybackDevice
        /// </summary>
        public int SetPlaybackDevice(string deviceId)
        {
            // The id is copied into a buffer of capacity 512 before LPStr marshaling; Append grows
            // the buffer for a longer id. A null deviceId appends nothing, so an empty string is
            // sent.
            var deviceIdStringBuilder = new StringBuilder(512);
            deviceIdStringBuilder.Append(deviceId);
            return CallSetPlaybackDevice(AudioDeviceManager, deviceIdStringBuilder);
        }

        /// <summary>
        /// SetPlaybackDeviceVolume
        /// </summary>
        public int SetPlaybackDeviceVolume(int volumn)
        {
            // volumn passes through unchecked, and no range is enforced on the managed side.
            return CallSetPlaybackDeviceVolume(AudioDeviceManager, volumn);
        }

        /// <summary>
        /// SetRecordingDevice
        /// </summary>
        public int SetRecordingDevice(string deviceId)
        {
            // Same copy into a 512-capacity builder as SetPlaybackDevice; a null id becomes an
            // empty string.
            var deviceIdStringBuilder = new StringBuilder(512);
            deviceIdStringBuilder.Append(deviceId);
            return CallSetRecordingDevice(AudioDeviceManager, deviceIdStringBuilder);
        }

        /// <summary>
        /// 设置录音音量
        /// </summary>
        public int SetRecordingVolume(int volumn)
        {
            // Forwarded unchecked to the recording volume setter.
            return CallSetRecordingDeviceVolume(AudioDeviceManager, volumn);
        }

        /// <summary>
        /// Releases the cached audio device manager and clears the cache, so the next audio call
        /// fetches a new one. Because it reads the property, it first fetches a manager and then
        /// releases it when nothing was cached.
        /// </summary>
        public void ReleaseAudioManagerIntptr()
        {
            //释放AudioManager内存空间
            CallReleaseAudioDeviceManager(AudioDeviceManager);
            // Writing zero through the setter is what lets the lazy getter fetch again. It also
            // keeps Dispose from releasing the same pointer a second time.
            AudioDeviceManager = IntPtr.Zero;
        }

        /// <summary>
        /// 开始回声测试
        /// </summary>
        public int StartEchoTest()
        {
            // Thin wrapper; the native status is returned as is.
            return CallStartEchoTest(_rtcEngine);
        }

        /// <summary>
        /// 停止回声测试
        /// </summary>
        public int StopEchoTest()
        {
            // No EntryPoint is given on this import, so the method name CallstopEchoTest, with its
            // lower-case s, is the exported name being bound. Renaming it would break the binding.
            return CallstopEchoTest(_rtcEngine);
        }

        /// <summary>
        /// 启用说话者音量提示
        /// </summary>
        /// <param name="interval">参数为 <=0 时，禁用音量返回功能。 参数设置为 >0 时，interval 为返回音量提示的时间间隔，单位为毫秒。建议设置到大于 200 毫秒。最小不要小于 10 毫秒，否则会收不到音量回调</param>
        /// <param name="smooth">设置音量回调的平滑系数，默认为 3，取值范围为 [0,10]</param>
        public int EnableAudioVolumeIndication(int interval, int smooth = 3)
        {
            // Only negative values are rejected. An interval of 0 passes through, and
            // DisableAudioVolumeIndication sends 0 to switch indication off. A value of 200 is
            // forwarded as 200, and smooth is not checked against the [0,10] range.
            if (interval < 0)
            {
                // Throws before any native call, so a negative interval leaves the engine's
                // current setting untouched.
                throw new ArgumentException("时间间隔必须大于0");
            }
            return CallEnableAudioVolumeIndication(_rtcEngine, interval, smooth);
        }

        /// <summary>
        /// 禁用说话者音量提示
        /// </summary>
        public int DisableAudioVolumeIndication()
        {
            //禁用音量回调时，参数中传入的 interval 和 smooth 对本接口无效，填写默认值 0 和 3
            return CallEnableAudioVolumeIndication(_rtcEngine, 0, 3);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Passes true, so Dispose(bool) also calls GC.SuppressFinalize.
            Dispose(true);
        }

        /// <summary>
        /// 释放rtc对象及事件对象
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            // A repeat call stops here, before any native release.
            if (_disposed)
            {
                return;
            }
            // The flag is set before the native calls, so a failure inside them still marks the
            // object as disposed.
            _disposed = true;
            // The manager is released while the engine it came from still exists; the field is
            // then zeroed.
            if (_audioDeviceManager != IntPtr.Zero)
            {
                CallReleaseAudioDeviceManager(_audioDeviceManager);
                _audioDeviceManager = IntPtr.Zero;
            }
            // Both pointers have to be non-zero. If either creation returned zero, no engine
            // disposal call is made.
            if (_rtcEngine != IntPtr.Zero && _eventHandler != IntPtr.Zero)
            {
                // Native cleanup runs whether bDisposing is true or false, because all state
                // released here is unmanaged pointers.
                DisposeEngine(_rtcEngine, _eventHandler, AgroaEventHandler.EventContainer);
            }
            // Only the explicit Dispose() path suppresses finalization.
            if (bDisposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        #region Dll Import


        /// <summary>
        /// 创建agora Rtc对象
        /// </summary>
        /// <returns></returns>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, EntryPoint = "CalldCeateAgoraRtcEngine")]
        private static extern IntPtr CalldCeateAgoraRtcEngine();

        /// <summary>
        /// 创建agora 事件对象
        /// </summary>
        /// <param name="eventContainer"></param>
        /// <returns></returns>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        private static extern IntPtr CreateRtcEventHandler(IntPtr eventContainer);

        /// <summary>
        /// Its IntPtr result is ignored by Dispose, which calls it at most once per instance
        /// because of the _disposed flag.
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        private static extern IntPtr DisposeEngine(IntPtr rtcEngine, IntPtr eventHandler, IntPtr container);

        /// <summary>
        /// 初始化
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallInitialize(IntPtr rtcEngine, IntPtr eventHandler, [MarshalAs(UnmanagedType.LPStr)] string appId);

        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr CallCreateAgoraRtcEngine(IntPtr rtcEngine, IntPtr eventHandler, [MarshalAs(UnmanagedType.LPStr)] string appId);

        /// <summary>
        /// 设置频道模式
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallSetChannelProfile(IntPtr rtcEngine, int profileType);

        /// <summary>
        /// 设置本地视频显示画布
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallSetupLocalVideo(IntPtr rtcEngine, IntPtr view, RenderMode renderMode, uint uid);

        /// <summary>
        /// NUI自动入会
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallJoinChannel(IntPtr rtcEngine, [MarshalAs(UnmanagedType.LPStr)] string channelKey, [MarshalAs(UnmanagedType.LPStr)] string channel, [MarshalAs(UnmanagedType.LPStr)] string info, uint uid);

        /// <summary>
        /// 启动视频
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        private static extern int CallEnableVideo(IntPtr rtcEngine);

        /// <summary>
        /// 设置视频配置
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        private static extern int CallSetVideoProfile(IntPtr rtcEngine, VIDEO_PROFILE_TYPE profile, bool swapWidthAndHeight);

        /// <summary>
        /// 开启预览
        /// </summary>
        /// <returns></returns>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        private static extern int CallStartPreview(IntPtr rtcEngine);

        /// <summary>
        /// 设置远程视频显示窗口
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
        private static extern int CallSetupRemoteVideo(IntPtr rtcEngine, IntPtr view, RenderMode renderMode, uint uid);

        /// <summary>
        /// 设置直播场景下的用户角色，如主播还是观众
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallSetClientRole(IntPtr rtcEngine, CLIENT_ROLE_TYPE role, [MarshalAs(UnmanagedType.LPStr)] string permissionKey);

        /// <summary>
        /// 关闭视频
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallDisableVideo(IntPtr rtcEngine);

        /// <summary>
        /// 关闭视频预览
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallStopPreview(IntPtr rtcEngine);

        /// <summary>
        /// 离开频道
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallLeaveChannel(IntPtr rtcEngine);

        /// <summary>
        /// 启动屏幕共享.
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallStartScreenCapture(IntPtr rtcEngine, IntPtr windowId);

        /// <summary>
        /// 关闭屏幕共享.
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallStopScreenCapture(IntPtr rtcEngine);

        /// <summary>
        /// 停止/恢复向视频网络端发送本地音频音频流
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallMuteLocalAudioStream(IntPtr rtcEngine, bool mute);

        /// <summary>
        /// 停止/恢复订阅(远端)指定的音频流
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallMuteRemoteAudioStream(IntPtr rtcEngine, uint uid, bool mute);

        /// <summary>
        /// 停止/恢复向视频网络端发送本地视频音频流
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallMuteLocalVideoStream(IntPtr rtcEngine, bool mute);

        /// <summary>
        /// 停止/恢复订阅(远端)指定的视频流
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallMuteRemoteVideoStream(IntPtr rtcEngine, uint uid, bool mute);

        /// <summary>
        /// 开启双流模式，在双流模式下，您可以同时订阅视频大流和小流，并可以通过 API 接口实时地在大小流之间切换。
        /// 如果发布端没有开启双流模式，则开启该模式后自动获得大小流。
        /// 如果发布端已开启双流模式，则无需再次开启。
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallEnableDualStreamMode(IntPtr rtcEngine, bool enabled);

        /// <summary>
        /// 设置直播视频属性扩展接口
        /// </summary>
        /// <param name="engineEx"> IRtcEngineEx* </param>
        /// <param name="width">视频宽度</param>
        /// <param name="height">视频高度</param>
        /// <param name="frameRate">帧率</param>
        /// <param name="bitrate">码率</param>
        /// <returns>0成功小于0失败</returns>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallSetVideoProfileEx(IntPtr engineEx, int width, int height, int frameRate, int bitrate);

        /// <summary>
        /// 启用网络检测功能。本功能提供频道外网络质量的当前状态。当用户可以获得视频或音频时，请勿启用该功能，因为本功能会占用额外的网络带宽
        /// </summary>
        /// <returns>0成功小于0失败</returns>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallEnableLastmileTest(IntPtr engineEx);

        /// <summary>
        /// 禁用网络检测功能。
        /// </summary>
        /// <returns>0成功小于0失败</returns>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallDisableLastmileTest(IntPtr engineEx);

        /// <summary>
        /// 音频设备管理器
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr CallGetAudioDeviceManager(IntPtr engineEx);

        /// <summary>
        /// 获取播放设备手机信息
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr CallEnumeratePlaybackDevices(IntPtr audioDeviceManager);

        /// <summary>
        /// 获取录音设备信息
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern IntPtr CallEnumerateRecordingDevices(IntPtr audioDeviceManager);

        /// <summary>
        /// 获取播放设备手机信息数量
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern uint CallGetPlayDeviceCount(IntPtr playDeviceCollection);

        /// <summary>
        /// 获取播放设备手机信息
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern bool CallGetPlayDevice(IntPtr playDeviceCollection, uint index, [MarshalAs(UnmanagedType.LPStr)] StringBuilder deviceName, [MarshalAs(UnmanagedType.LPStr)] StringBuilder deviceId);

        /// <summary>
        /// 释放设备集合
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void CallReleasePlayDeviceCollection(IntPtr playDeviceCollection);

        /// <summary>
        /// 获取播放设备
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallGetPlaybackDevice(IntPtr audioDeviceManage, [MarshalAs(UnmanagedType.LPStr)] StringBuilder deviceId);

        /// <summary>
        /// 获取播放设备音量
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallGetPlaybackDeviceVolume(IntPtr audioDeviceManage, ref int volumn);

        /// <summary>
        /// 设置播放设备
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallSetPlaybackDevice(IntPtr audioDeviceManager, [MarshalAs(UnmanagedType.LPStr)] StringBuilder deviceId);

        /// <summary>
        /// 获取录音设备
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallGetRecordingDevice(IntPtr audioDeviceManage, [MarshalAs(UnmanagedType.LPStr)] StringBuilder deviceId);

        /// <summary>
        /// 获取录音设备音量
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallGetRecordingDeviceVolume(IntPtr audioDeviceManage, ref int volumn);

        /// <summary>
        /// 设置播放设备音量
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallSetPlaybackDeviceVolume(IntPtr audioDeviceManager, int volume);

        /// <summary>
        /// 设置录音设备
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallSetRecordingDevice(IntPtr audioDeviceManager, [MarshalAs(UnmanagedType.LPStr)] StringBuilder deviceId);

        /// <summary>
        /// 设置录音设备音量
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallSetRecordingDeviceVolume(IntPtr audioDeviceManager, int volume);

        /// <summary>
        /// 释放音频获取对象
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern void CallReleaseAudioDeviceManager(IntPtr audioDeviceManager);

        /// <summary>
        /// 开始回声测试
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallStartEchoTest(IntPtr engine);

        /// <summary>
        /// 停止回声测试
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallstopEchoTest(IntPtr engine);

        /// <summary>
        /// 启用说话者音量提示
        /// </summary>
        [DllImport("AgroaDll.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern int CallEnableAudioVolumeIndication(IntPtr engine, int interval, int smooth);
        #endregion
    }
}
