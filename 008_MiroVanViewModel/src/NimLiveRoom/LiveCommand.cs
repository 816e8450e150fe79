/*
 * Sets up the NIM SDK once per process with keys and a data directory read from configuration,
 * logs a user into IM, and starts video chat when the login callback fires. Release shuts the SDK
 * down through LivingCore.
 */
using NIM;
using MiroVan.CommonHelper;
using MiroVan.ViewModel.NimLiveRoom.Request;

namespace MiroVan.ViewModel.NimLiveRoom
{
    public class LiveCommand
    {
        #region 字段
        /// <summary>
        /// Static, so it is shared by all instances; it is set only after InitNim returns.
        /// </summary>
        private static volatile bool _isInit;
        #endregion

        #region 属性
        public LiveContext LiveContext { get; private set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// Only the instance that performs initialization gets a LiveContext; later instances leave
        /// the property null.
        /// </summary>
        public LiveCommand()
        {
            if (!_isInit)
            {
                LiveContext = LiveContext.InitContext();
                LivingCore.InitNim(LiveContext);
                _isInit = true;
            }
        }

        #endregion

        #region 方法

        public void LoginIm(ImLoginRequest imLoginRequest)
        {
            LivingCore.LoginIm(imLoginRequest.UserId, imLoginRequest.ImToken, LoginCallBack);
        }
        private void LoginCallBack(NIMLoginResult result)
        {
            // Video chat is started whatever the login result reports.
            LivingCore.InitVeidoChat();
        }
        public void Release()
        {
            LivingCore.Release();
        }
        #endregion
    }

    public class LiveContext
    {
        public string AppKey { get; set; }
        public string DatabaseKey { get; set; }

        public string DataDirtoryPath { get; set; }

        /// <summary>
        /// Copies the app key, database key and data directory from ConfigurationHelper into a new
        /// context.
        /// </summary>
        public static LiveContext InitContext()
        {
            return new LiveContext
            {
                AppKey = ConfigurationHelper.NimAppId,
                DatabaseKey = ConfigurationHelper.NimDatabaseKey,
                DataDirtoryPath = ConfigurationHelper.DataDirtoryPath,
            };
        }
    }
}
