/*
 * Holds process-wide Agora state: the configured AppId, a lazily created media engine and
 * signalling engine, cached user info, and the class data loaded by ReadyToOpenClass. Both engine
 * getters throw until ReadyToOpenClass has stored a DynamicKeyModel. Creation and release are
 * Synchronized, and the create methods re-check for null inside the lock.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MiroVan.Model.Live;
using MiroVan.CommonHelper;
using MiroVan.IServices.Live;
using AgroaInvoke;
using AgroaInvoke.Signal;

namespace MiroVan.ViewModel.LiveRoom
{
    /// <summary>
    /// 这里传AppId给AgoraEngine
    /// </summary>
    public class EngineProvider
    {
        /// <summary>
        /// 这是使用agora的Appid
        /// </summary>
        private static readonly string AppId = ConfigurationHelper.AgoraAppId;
        /// <summary>
        /// 缓存用户信息，防止来回移动，用户提示今后也要用
        /// </summary>
        public static readonly ConcurrentDictionary<uint, AgoraUserInfoModel> UserInfo = new ConcurrentDictionary<uint, AgoraUserInfoModel>();
        /// <summary>
        /// 对AgroaInvoke.AgoraEngine进一步包装
        /// </summary>
        public static AgoraEngine AgoraEngine
        {
            get
            {
                // The guard runs on every access, so a failed or skipped ReadyToOpenClass blocks
                // the engines even if one was already created.
                ThrowIfDynamicKeyModelNotInit();
                if (_agoraEngine == null)
                {
                    InitAgoraEngie();
                    // A new engine starts with an empty user cache, so entries from an earlier
                    // engine do not carry over.
                    if (UserInfo.Count > 0)
                    {
                        UserInfo.Clear();
                    }
                }
                return _agoraEngine;
            }
        }
        private static AgoraEngine _agoraEngine;
        /// <summary>
        /// agora的传输通道
        /// </summary>
        public static AgoraSignalEngine AgoraSignalEngine
        {
            get
            {
                ThrowIfDynamicKeyModelNotInit();
                if (_signalEngine == null)
                {
                    InitAgoraSignalEngie();
                }
                return _signalEngine;
            }
        }
        private static AgoraSignalEngine _signalEngine;

        /// <summary>
        /// Synchronized on a static method locks the type itself. The inner null check stops two
        /// racing getters from each creating an engine.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static void InitAgoraSignalEngie()
        {
            if (_signalEngine == null)
            {
                _signalEngine = new AgoraSignalEngine(AppId);
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void ReleaseAgoraSignalEngine()
        {
            if (_signalEngine != null)
            {
                _signalEngine.ReleaseEngine();
                // Setting the field to null makes the next getter access create a fresh engine.
                _signalEngine = null;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private static void InitAgoraEngie()
        {
            if (_agoraEngine == null)
            {
                _agoraEngine = new AgoraEngine(AppId);
                // Initialize runs inside the lock, immediately after construction.
                _agoraEngine.Initialize();
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void ReleaseAgoraEngine()
        {
            if (_agoraEngine != null)
            {
                _agoraEngine.Dispose();
                // The next AgoraEngine access builds a new engine and clears UserInfo.
                _agoraEngine = null;
            }
        }

        public static ReadyForClassModel DynamicKeyModel { get; private set; }
        /// <summary>
        /// 准备好进入上课的数据。
        /// 把需要提前的数据初始化，进入上课获取参数，填充完数据后，在进行操作才需要的
        /// </summary>
        /// <returns></returns>
        public static async Task<string> ReadyToOpenClass(string courseId,TakeClassType takeClassType)
        {
            // The method returns an empty string on success and the service's Reason on failure.
            string returnStr = string.Empty;
            // The class type is stored before the request, so it changes even if the request
            // fails.
            TakeClassType = takeClassType;
            ILiveService agroaService = new MiroVan.Services.Live.AgroaServices();
            await ViewModelHelper.CommandWrapper.Wrapper(async () => 
                await agroaService.GetReadyForClassData(courseId, takeClassType), (Action<Model.BllResponseDataModel<ReadyForClassModel>>)(model =>
            {
                if (model.Success)
                {
                    DynamicKeyModel = model.Result;
                }
                else
                {
                    // On failure DynamicKeyModel is left unchanged, so it keeps an earlier value
                    // or stays null.
                    returnStr = model.Reason;
                }
            }));
            return returnStr;
        }
        public static TakeClassType TakeClassType { get; private set; }

        private static void ThrowIfDynamicKeyModelNotInit()
        {
            if(DynamicKeyModel==null)
            {
                throw new ArgumentException("请先调用{ReadyToOpenClass}");
            }
        }
    }
}
