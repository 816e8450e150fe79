// Plain stand-in for the NIM SDK's client part (the IM log-in of the video/whiteboard/document
// SDK, which needs the vendor's native libraries and servers): ClientAPI, the chat-room log-in
// plugin and the NimUtility settings. Each call answers through the callback its caller passes,
// off the caller's thread as the SDK does, with the values the caller treats as success.
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace NIM
{
    public enum NIMResCode { kNIMResSuccess = 200, kNIMResUidPassError = 302, kNIMResTimeoutError = 408, kNIMResConnectionError = 415 }

    public enum ResponseCode { kNIMResSuccess = 200, kNIMResForbidden = 403 }

    public enum NIMLoginStep { kNIMLoginStepLinking, kNIMLoginStepLink, kNIMLoginStepLogining, kNIMLoginStepLogin }

    public enum NIMClientType { kNIMClientTypeDefault, kNIMClientTypePCWindows, kNIMClientTypeWeb }

    public enum NIMLogoutType { kNIMLogoutChangeAccout, kNIMLogoutKickout, kNIMLogoutAppExit, kNIMLogoutRelogin }

    public class NIMLoginResult
    {
        public NIMLoginStep LoginStep { get; set; }
        public NIMResCode Code { get; set; }
    }

    public class NIMKickoutResult
    {
        public NIMClientType ClientType { get; set; }
    }

    public class NIMLogoutResult
    {
        public NIMResCode Code { get; set; }
    }

    public static class ClientAPI
    {
        public delegate void LoginResultDelegate(NIMLoginResult result);
        public delegate void KickoutResultHandler(NIMKickoutResult result);
        public delegate void LogoutResultDelegate(NIMLogoutResult result);

        public static bool SdkInitialized { get; private set; }

        /// <summary>The account logged in, or null.</summary>
        public static string Account { get; private set; }

        internal static void Later(Action action) => Task.Run(action);

        public static bool Init(string appKey, string appDataDir = "", string appInstallDir = "", NimUtility.NimConfig config = null)
        {
            SdkInitialized = true;
            return true;
        }

        /// <summary>Logs in an account that comes with a token; an empty account or token is refused (302).</summary>
        public static void Login(string appKey, string account, string token, LoginResultDelegate handler)
        {
            var ok = SdkInitialized && !string.IsNullOrEmpty(account) && !string.IsNullOrEmpty(token);
            if (ok) Account = account;
            Later(() => handler?.Invoke(new NIMLoginResult { LoginStep = NIMLoginStep.kNIMLoginStepLogin, Code = ok ? NIMResCode.kNIMResSuccess : NIMResCode.kNIMResUidPassError }));
        }

        public static void RegKickoutCb(KickoutResultHandler handler) { }

        public static void RegDisconnectedCb(Action handler) { }

        public static void RegAutoReloginCb(LoginResultDelegate handler, string jsonExtension = null) { }

        public static void Relogin(string jsonExtension = null) { }

        public static void Logout(NIMLogoutType logoutType, LogoutResultDelegate handler)
        {
            Account = null;
            Later(() => handler?.Invoke(new NIMLogoutResult { Code = NIMResCode.kNIMResSuccess }));
        }

        public static void Cleanup() => SdkInitialized = false;
    }
}

namespace NIM.Plugin
{
    public delegate void RequestChatRoomLoginInfoDelegate(ResponseCode code, string authResult);

    public static class ChatRoom
    {
        /// <summary>Issues the chat-room log-in ticket of the logged-in account for a room.</summary>
        public static void RequestLoginInfo(long roomId, RequestChatRoomLoginInfoDelegate cb, string jsonExtension = null)
        {
            var account = ClientAPI.Account;
            ClientAPI.Later(() => cb?.Invoke(account == null ? ResponseCode.kNIMResForbidden : ResponseCode.kNIMResSuccess, account == null ? null : roomId + ":" + account));
        }
    }
}

namespace NimUtility
{
    public enum SdkLogLevel { kNIMSdkLogLevelFatal = 1, kNIMSdkLogLevelError, kNIMSdkLogLevelWarn, kNIMSdkLogLevelApp, kNIMSdkLogLevelPro }

    public class SdkCommonSetting
    {
        public string DataBaseEncryptKey { get; set; }
        public SdkLogLevel LogLevel { get; set; }
        public bool PredownloadAttachmentThumbnail { get; set; }
        public bool UsePriviteServer { get; set; }
    }

    public class NimConfig
    {
        public SdkCommonSetting CommonSetting { get; set; }
    }

    public static class NimJsonObject<T>
    {
        public static T Deserialize(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}
