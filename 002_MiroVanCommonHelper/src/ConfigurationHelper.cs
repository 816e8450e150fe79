using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Web;

namespace MiroVan.CommonHelper
{
    /// <summary>
    /// 存储一些程序所需的参数
    /// </summary>
    public static class ConfigurationHelper
    {
        public static string RegiterTeacherPageUrl = $"{RequestBaseUrl}/register.html?type=1";

        public static string ForgetPwdPageUrl = $"{RequestBaseUrl}/forgot-password.html";

        /// <summary>
        /// 云信AppId
        /// </summary>
        public static string NimAppId = "YOUR_NIM_APP_ID";

        /// <summary>
        /// 数据库文件解压密码
        /// </summary>
        public static string NimDatabaseKey = "YOUR_NIM_DATABASE_KEY";

        /// <summary>
        /// 云信签名AppId
        /// </summary>
        public static string SignAppId => "YOUR_SIGN_APP_ID";

        /// <summary>
        /// 云信签名AppSecrect,**请跟随官方API及时更新**
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public static string SignAppSecrect => "YOUR_SIGN_APP_SECRET";

        /// <summary>
        /// 设备类型, 包括Android, iOS, PC, Web, RestAPI
        /// </summary>
        public static string EquipmentType => "PC";

        /// <summary>
        /// 拉取开课时数据Session
        /// </summary>
        public static string LivePreperData = "LivePreperData";

        /// <summary>
        /// 拉去课程详细数据, 课程Id
        /// </summary>
        public static string CourseDetailId = "CourseDetailId";

        /// <summary>
        /// 生成课程的时间
        /// </summary>
        public static string TimeToCourse = "TimeToCourse";

        /// <summary>
        /// 课程状态
        /// </summary>
        public static string CourseState = "state";

        /// <summary>
        /// 管家选项
        /// </summary>
        public static string QuadeTiaOption = "QuadeTiaOption";

        /// <summary>
        /// 课程详情状态
        /// </summary>
        public static string CourseDetailState = "CourseDetailState";
        
        /// <summary>
        /// 服务端请求链接
        /// </summary>
        public static string RequestBaseUrl => ConfigurationManager.AppSettings["RequestBaseUrl"] ?? "https://www.onlineclass.example";

        /// <summary>
        /// 当前客户端版本
        /// </summary>
        public static string CurrentVersion => "1.0.4";
        
        /// <summary>
        /// Agora的AppId, 用于加入视频房间用
        /// </summary>
        public static string AgoraAppId => "YOUR_AGORA_APP_ID";

        /// <summary>
        /// 用于保存用户登陆的错误次数, 在某个方法第2次或以上调用时, 将修改
        /// </summary>
        public static int ErrRetryTimes => 1;

        /// <summary>
        /// 蘑菇房数据文件存储位置
        /// </summary>
        public static string DataDirtoryPath => "MonkeyHouChat";

        /// <summary>
        /// 下载管理Json文件存储文件夹
        /// </summary>
        public static string DownLoadingDic => @"D:\MiroVanUserInfo";

        /// <summary>
        /// 下载管理Json文件存储位置
        /// </summary>
        public static string DownLoadJsonFile => @"D:\MiroVanUserInfo\DownLoadFile.json";

        /// <summary>
        /// 直播间网易云Rtmp地址
        /// </summary>
        public static string Rtmp => "rtmp://live.example/live/YOUR_STREAM_ID?wsSecret=YOUR_WS_SECRET&wsTime=YOUR_WS_TIME";

        /// <summary>
        /// 用户离开房间Token
        /// </summary>
        public static string TokenUserLeaveRoom => "TokenUserLeaveRoom";

        /// <summary>
        /// 教师登陆后, 保存用户名/密码的Xml文件位置
        /// </summary>
        public static string UserInfoSavePath => $@"{AppDomain.CurrentDomain.BaseDirectory}Config\UserLoginInfo.xml";

        /// <summary>
        /// 教师登陆后, 保存用户名/密码的Xml文件中, 用户密码通过该Key进行DES加解密
        /// </summary>
        public static string UserPwdDesEncryptKey => "YOUR_KEY";

        /// <summary>
        /// 教师成功登陆后, 在本地保留的登陆账户情况
        /// </summary>
        public static int UserAccountKeepNum => 5;

        /// <summary>
        /// 微信AppId
        /// </summary>
        public static string WeChatAppId => "YOUR_WECHAT_APP_ID";

        /// <summary>
        /// 微信AppSecrect
        /// </summary>
        public static string WeChatAppSecret => "YOUR_WECHAT_APP_SECRET";

        /// <summary>
        /// 微信回调地址, url区分用哪个平台登陆db.
        /// </summary>
        public static string WeChatCallbackUrl => HttpUtility.UrlEncode("http://pre.onlineclass.example/account/weixinAuthorized");

        /// <summary>
        /// 微信 Scope
        /// </summary>
        public static string WeChatScope => "snsapi_userinfo";

        /// <summary>
        /// QQ 客户端Id
        /// </summary>
        public static string QqClientId => "YOUR_QQ_CLIENT_ID";

        /// <summary>
        /// QQ 回调地址
        /// </summary>
        public static string QqCallbackUrl => HttpUtility.UrlEncode("http://pre.onlineclass.example/account/qqAuthorized");
      
        /// <summary>
        /// 微博 客户端Id
        /// </summary>
        public static string BlogClientId => "YOUR_WEIBO_CLIENT_ID";

        /// <summary>
        /// 微博 回调地址
        /// </summary>
        public static string BlogCallbackUrl => HttpUtility.UrlEncode("http://pre.onlineclass.example/account/weiboAuthorized");

        /// <summary>
        /// 默认虚拟教室休息时视频文件的位置
        /// </summary>
        public static string DefaultVirtualRoomRestPlayVedioFilePath => @"D:\MiroVanConfigInfo\Vedio.mp4";

        /// <summary>
        /// 上课中状态，保存覆盖前直播录制文件存储文件夹
        /// </summary>
        public static string LiveRoomFileSavePath => @"D:\MiroVanUserInfo\LiveRoom";

        /// <summary>
        /// 签到文件存储文件夹
        /// </summary>
        public static string LiveRoomSignFileSavePath => @"D:\MiroVanUserInfo\SignRecord";  //签到记录存储路径
        
        /// <summary>
        /// 直播间文件管理Json文件文件位置
        /// </summary>
        public static string LiveRoomFileManageFilePath => @"D:\MiroVanUserInfo\LiveRoom\ManagerJsonFile.json";

        #region Token

        /// <summary>
        /// 显示一般消息弹出窗
        /// </summary>
        public static string TokenNormalDialogToken => "DialogToolTipInfo";

        /// <summary>
        /// 所有弹窗显示水印
        /// </summary>
        public static string TokenWaterMarkTooltip => "TokenWaterMarkTooltip";

        /// <summary>
        /// 显示删除弹窗
        /// </summary>
        public static string TokenDeletePopup => "TokenDeletePopup";

        /// <summary>
        /// 唤起异常消息处理弹跳窗
        /// </summary>
        public static string TokenExceptionHandler => "TokenExceptionHandler";

        /// <summary>
        /// 弹出评论填写表单发送消息
        /// </summary>
        public static string TokenStudentCommentPopup => "TokenStudentCommentPopup";

        /// <summary>
        /// 显示文件上传弹出消息
        /// </summary>
        public static string TokenShowUploadPopup => "TokenShowUploadPopup";

        /// <summary>
        /// 当教师选完课程详情后, 确定进入哪一个房间
        /// </summary>
        public static string TokenStudentClassChoosing => "TokenStudentClassChoosing";

        //登录窗口Token
        public static string TokenWhenLoginSuccess => "LoginSuccess";

        ///登录窗口登录按钮触发的Token
        public static string TokenLoginProgress => "TokenLoginProgress";

        /// 在往蘑菇房主界面去进行登录中，取消登录时触发的Token
        public static string TokenLoginCanceled => "TokenLoginCanceled";

        /// <summary>
        /// 第三方登录点击后触发
        /// </summary>
        public static string TokenThirdLogin => "ThirdLogin";

        /// <summary>
        /// 第三方登录最终应该返回的页面路径Url
        /// </summary>
        public static string TokenThirdLoginFinalPath => "/account/bindThirdPhone?uid=".ToLower();

        /// <summary>
        /// 蘑菇房注册Token
        /// </summary>
        public static string TokenRegisterProgress => "RegisterProgress";

        //注册成功Token
        public static string TokenRegisterSuccess => "RegisterSuccess";

        //注册失败Token
        public static string TokenRegisterFailed => "RegisterFailed";

        /// <summary>
        /// 蘑菇房忘记密码Token
        /// </summary>
        public static string TokenForgetPwdProgress  => "ForgetPwdProgress";

        //忘记密码成功Token
        public static string TokenForgetPwdSuccess  => "ForgetPwdSuccess";

        //忘记密码失败Token
        public static string TokenForgetPwdFailed  => "ForgetPwdFailed";

        /// <summary>
        /// 查看评论消息Token
        /// </summary>
        public static string TokenCheckCommentContent => "TokenCheckCommentContent";

        /// <summary>
        /// 回复评论消息Token
        /// </summary>
        public static string TokenReplyCommentContent => "TokenReplyCommentContent";

        /// <summary>
        /// 课程管理页面文件下载完成刷新界面的Token
        /// </summary>
        public static string TokenRefreshDownLoadPage => "TokenRefreshDownLoadPage";

        /// <summary>
        /// 刷新课程列表MessageToken
        /// </summary>
        public static string RefreshCourseListToken => "ResfreshCourseList";

        /// <summary>
        /// 刷新课件列表MessageToken
        /// </summary>
        public static string RefreshCourseWareListToken => "RefreshCourseWareListToken";

        /// <summary>
        /// 刷新列表MessageToken
        /// </summary>
        public static string RefreshListToken => "RefreshListToken";

        /// <summary>
        /// 刷新列表并且刷新分页
        /// </summary>
        public static string RefreshCourseWareListAndPagingToken => "RefreshCourseWareListAndPagingToken";

        /// <summary>
        /// 主框架页面切换Token
        /// </summary>
        public static string MainFrameToken => "MainFrameToken";

        /// <summary>
        /// 课程管理框架页面切换Token
        /// </summary>
        public static string CourseFrameToken => "CourseFrameToken";

        /// <summary>
        /// 视频框架中显示视频窗口的Token
        /// </summary>
        public static string TokenShowVedioView => "TokenShowVedioView";

        /// <summary>
        /// 视频框架中隐藏视频窗口的Token
        /// </summary>
        public static string TokenHideVedioView => "TokenHideVedioView";

        /// <summary>
        /// 学生掉线的Tip出现
        /// </summary>
        public static string TokenShowUserDroppedView => "TokenShowUserDroppedView";

        /// <summary>
        /// 视频断开Token
        /// </summary>
        public static string TokenLiveConnectionInterrupted => "TokenLiveConnectionInterrupted";

        /// <summary>
        /// 视频连接状态Token
        /// </summary>
        public static string TokenLiveConnectionLosted => "TokenLiveConnectionLosted";

        /// <summary>
        /// 视频重新连接成功
        /// </summary>
        public static string TokenRejoinChannelSuccess => "TokenRejoinChannelSuccess";

        /// <summary>
        /// 直播间中，本地选择是否禁止本地音频发流的Token
        /// </summary>
        public static string TokenLocalMuteAudio => "TokenLocalMuteAudio";

        /// <summary>
        /// 直播间中，本地选择是否禁止本地视频发流的Token
        /// </summary>
        public static string TokenLocalMuteVedio => "TokenLocalMuteVedio";

        /// <summary>
        /// 直播间中，远端用户选择是否禁止音频发流的Token
        /// </summary>
        public static string TokenRemoteMuteAudio => "TokenRemoteMuteAudio";

        /// <summary>
        /// 直播间中，远端用户选择是否禁止视频发流的Token
        /// </summary>
        public static string TokenRemoteMuteVedio => "TokenRemoteMuteVedio"; 

        /// <summary>
        /// 关闭画图框
        /// </summary>
        public static string TokenClosedDrawPaenl => "TokenClosedDrawPaenl";

        /// <summary>
        /// 接受到信令Token
        /// </summary>
        public static string TokenReciveSignalMessage => "TokenReciveSignalMessage";

        /// <summary>
        /// 设备检测完成
        /// </summary>
        public static string TokenEquipmentDetectionCompleted => "TokenEquipmentDetectionCompleted";

        /// <summary>
        /// 从直播间返回到课程管理界面的Token
        /// </summary>
        public static string TokenCloseLiveRoom => "TokenCloseLiveRoom";

        /// <summary>
        /// 教室水印气泡Token
        /// </summary>
        public static string TokenLiveWaterMarkTooltip => "TokenLiveWaterMarkTooltip";

        /// <summary>
        /// 退出白板，表情包界面并且返回至上一级界面的Token
        /// </summary>
        public static string TokenCloseToolkitRoom => "TokenCloseToolkitRoom";

        /// <summary>
        /// 退出系统公告界面
        /// </summary>
        public static string TokenCloseChatRoom => "TokenCloseChatRoom";

        /// <summary>
        /// 课程信息气泡Token
        /// </summary>
        public static string TokenLiveInfoPopup => "TokenLiveInfoPopup";

        /// <summary>
        /// 退出提示气泡Token
        /// </summary>
        public static string TokenLiveQuitPopup => "TokenLiveQuitPopup";

        /// <summary>
        /// 停止摄像头界面刷新
        /// </summary>
        public static string TokenStopCameraRefreshView => "TokenStopCameraRefreshView";

        /// <summary>
        /// 显示上课倒计时
        /// </summary>
        public static string TokenShowCountDownPopup => "TokenShowCountDownPopup";

        /// <summary>
        /// 显示开始下课倒计时, 并且开始产生动画
        /// </summary>
        public static string TokenStartWaringCountDownAnimation => "TokenStartWaringCountDownAnimation";

        /// <summary>
        /// 倒计时完成, 开始上课
        /// </summary>
        public static string TokenStartClass => "TokenStartClass";

        /// <summary>
        /// 信令发送失败
        /// </summary>
        public static string MessageSendFail => "MessageSendFail";

        /// <summary>
        /// 接受到信令Token
        /// </summary>
        public static string RecivedMessage => "RecivedMessage";

        /// <summary>
        /// 接受到画图权限
        /// </summary>
        public static string ReciveWhiteboardAuthorityMessage => "ReciveWhiteboardAuthorityMessage";

        /// <summary>
        /// 学生教室锁定Token
        /// </summary>
        public static string StudentLockScreen => "StudentLockScreen";

        /// <summary>
        /// 画图工具板接收到数据
        /// </summary>
        public static string WhiteBoardRecivedData => "WhiteBoardRecivedData";

        /// <summary>
        /// 白板图片正在加载
        /// </summary>
        public static string WhiteBoardPictureLoading => "WhiteBoardPictureLoading";

        /// <summary>
        /// 白板图片加载完成
        /// </summary>
        public static string WhiteBoardPictureLoaded => "WhiteBoardPictureLoaded";

        /// <summary>
        /// 录音组包，音频包的个数
        /// </summary>
        public static string RecordOverLoadNumber => ConfigurationManager.AppSettings["Number"];

        /// <summary>
        /// 录音组包，发送频率
        /// </summary>
        public static string RecordSendRate => ConfigurationManager.AppSettings["Hz"];

        /// <summary>
        /// 白板加入房间成功
        /// </summary>
        public static string WhiteboardJoinRoomSuccess => "WhiteboardJoinRoomSuccess";

        /// <summary>
        /// 直播间中, 举报信信令发送成功
        /// </summary>
        public static string LiveTipOffSuccess => "LiveTipOffSuccess";

        /// <summary>
        /// 直播间中, 网络连接断开
        /// </summary>
        public static string LiveConnectionLostNotify => "LiveConnectionLostNotify";

        /// <summary>
        /// 直播间中, 网络重连接完成
        /// </summary>
        public static string LiveReconnectionNotify => "LiveReconnectionNotify";

        /// <summary>
        /// 直播间中, 有用户加入
        /// </summary>
        public static string LiveUserJoin => "LiveUserJoin";

        /// <summary>
        /// 直播间中, 有用户离开
        /// </summary>
        public static string LiveUserLeave => "LiveUserLeave";

        /// <summary>
        /// 直播间中学生被踢出直播间的通知
        /// </summary>
        public static string LiveKickOut => "LiveKickOut";

        /// <summary>
        /// 当直播间Word文件转化为PDF文件完成
        /// </summary>
        public static string LiveRoomWordToPdfReady => "LiveRoomWordToPdfReady";

        /// <summary>
        /// 当直播间所有Word文件转化为PDF文件完成
        /// </summary>
        public static string LiveRoomWordToPdfReadyComplete => "LiveRoomWordToPdfReadyComplete";
        
        /// <summary>
        /// 当所有需要转化道直播间的文件完成
        /// </summary>
        public static string LiveRoomFileReadyToUpload => "LiveRoomFileReadyToUpload";

        /// <summary>
        /// 直播间文件状态发生了改变
        /// </summary>
        public static string LiveRoomFileUploadStateChanged => "LiveRoomFileUploadStateChanged";

        /// <summary>
        /// 当用户不明故的取消文件上传时, 强制推出命令.
        /// </summary>
        public static string LiveRoomCancelFileUpload => "LiveRoomCancelFileUpload";

        /// <summary>
        /// 当视频书转码完成完成
        /// </summary>
        public static string LiveRoomTranscodingComplete => "LiveRoomTranscodingComplete";

        /// <summary>
        /// 当文档视频初始化转化完成文件状态完成时, 通知再次锁活无视频时打开文档.
        /// </summary>
        public static string LiveRoomDocumentInitComplete => "LiveRoomDocumentInitComplete";

        /// <summary>
        /// 直播间中, 播放图片展示出来了
        /// </summary>
        public static string LiveRoomUseImage => "LiveRoomUseImage";
        
        /// <summary>
        /// 当教师点击开始签到后, 通知学生进行签到状态.
        /// </summary>
        public static string NotifyTeacherSignStateChanged => "NotifyTeacherSignStateChanged";

        /// <summary>
        /// 当教师点击开始签到后, 通知学生进行签到状况, 学生界面显示框
        /// </summary>
        public static string NotifyStudentNeedToSignChanged => "NotifyStudentNeedToSignChanged";

        /// <summary>
        /// 当教师点击开始签到后, 通知学生进行签到状况, 学生界面显示框
        /// </summary>
        public static string NotifyStudentSignStateChanged => "NotifyStudentSignStateChanged";

        /// <summary>
        /// 当用户签到结束后, 通知教师和学生点击查看签到详情, 则弹出框
        /// </summary>
        public static string NotifyToShowSignInfo => "NotifyToShowSignInfo";

        /// <summary>
        /// 当管理员弹出摄像头选中弹出层的之后, 对界面进行重新调整
        /// </summary>
        public static string LiveRoomExpandUserAvater => "LiveRoomExpandUserAvater";

        /// <summary>
        /// 下载状态
        /// </summary>
        public static string DownloadState => "DownloadState";

        #endregion

        /// <summary>
        /// 学生点播放放弹出框里的东西时
        /// </summary>
        public static string StudentTokenPopupInfo => "StudentTokenPopupInfo";

        /// <summary>
        /// 学生打赏成功的提示框
        /// </summary>
        public static string StudentGivingGiftSuccess => "StudentGivingGiftSuccess"; 
    }
}
