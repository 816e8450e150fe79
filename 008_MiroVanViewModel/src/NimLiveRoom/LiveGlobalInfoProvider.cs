/*
 * Prepares a live class session through static shared state. Init stores the course identifiers
 * and loads gifts for students. On the first run it then initializes the IM SDK and logs in, and
 * LoginCallBack continues the chain. Otherwise it goes straight to loading the local downloads,
 * which are filtered to ClassId. The transcoded document list is then paged through
 * GetDocumentCallBack, and each completed document is matched to a local file. When paging stops,
 * ReadyToOpenClass fetches the class data and raises OnInitSuccessEvent. EndClassNotifyServer
 * notifies the server and clears the shared lists.
 */
namespace MiroVan.ViewModel.NimLiveRoom
{
    #region using

    using GalaSoft.MvvmLight.Messaging;
    using NIM;
    using NIM.DocTransition;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using MiroVan.CommonHelper;
    using MiroVan.CommonHelper.ExceptionHandler;
    using MiroVan.IServices;
    using MiroVan.IServices.Live;
    using MiroVan.Model;
    using MiroVan.Model.Live;
    using MiroVan.Model.User;
    using MiroVan.Services.Live;
    using MiroVan.ViewModel.NimLiveRoom.PopupPanel;
    using MiroVan.ViewModel.UserControl;
    using MiroVan.ViewModel.ViewModelHelper;
    #endregion

    public class LiveGlobalInfoProvider
    {
        #region Field

        /// <summary>
        /// GetLocalDownloadFile replaces this with the local downloads for the current ClassId, and
        /// GetDocumentCallBack matches transcoded documents against it by Id.
        /// </summary>
        public static List<FileSaveInfo> DocumentDowloadList = new List<FileSaveInfo>();

        /// <summary>
        /// Holds the completed transcoded documents for the current class, appended page by page.
        /// Only EndClassNotifyServer empties it, so entries remain across Init calls until then.
        /// </summary>
        public static readonly List<DocumentInfo> DocumentList = new List<DocumentInfo>();

        private static readonly ILiveService AgroaService = new AgroaServices();

        public static List<GiftModel> GiftModels = new List<GiftModel>();

        /// <summary>
        /// Set only after a successful IM login and reset on kickout. It decides whether Init logs
        /// in again or goes straight to loading documents.
        /// </summary>
        private static bool _isInited = false;

        private static readonly NimDocumentLibHelper DomentHelper = new NimDocumentLibHelper();
        /// <summary>
        /// Page size for document list requests; a page holding more items than this triggers
        /// another request.
        /// </summary>
        private static readonly int _maxRecordNumber = 30;

        /// <summary>
        /// Cleared before each document listing and set once paging stops, so ReadyToOpenClass runs
        /// only after the last page.
        /// </summary>
        private static bool _isEnd = false;

        #endregion


        #region Property

        public static string ClassId { get; set; }

        public static string CourseName { get; set; }

        public static int CourseIndex { get; set; }

        public static ReadyForClassModel ReadyForClassModel { get; private set; }

        public static TakeClassType TakeClassType { get; private set; }


        public static string TakeClassLogId { get; private set; }

        public static Dictionary<string, UserBriefInfo> UserBriefRecord { get; set; }

        public static string TeacherId { get; set; }

        #endregion

        #region Event

        /// <summary>
        /// Raised with a null sender. ReadyToOpenClass reports the final result here, and
        /// LoginCallBack reports a failed login here.
        /// </summary>
        public static event EventHandler<GlobleInitResponseModel> OnInitSuccessEvent;
        #endregion

        #region Method

        /// <summary>
        /// When a login is needed this returns before initialization finishes, because the rest
        /// continues in LoginCallBack. Callers therefore learn the outcome only through
        /// OnInitSuccessEvent.
        /// </summary>
        public static async Task Init(string courseId, string courseName, int courseIndex, string takeClassId, TakeClassType takeClassType)
        {
            ClassId = courseId;
            CourseName = courseName;
            CourseIndex = courseIndex;
            TakeClassLogId = takeClassId;
            TakeClassType = takeClassType;
            // Each Init starts with a new, empty user record.
            UserBriefRecord = new Dictionary<string, UserBriefInfo>();
            // Only students load the gift list, and it is awaited before IM setup begins.
            if (UserInfoProviderBase.CurrentUser.UserBaseInfo.type.Equals(UserAccountType.Student))
            {
                await GetGiftInfo();
            }

            if (!_isInited)
            {
                LivingCore.InitNim(LiveContext.InitContext());
                LivingCore.RegKickoutCb(KickoutCallBack);
                LivingCore.LoginIm(UserInfoProviderBase.CurrentUser.UserBaseInfo.id, UserInfoProviderBase.CurrentUser.UserBaseInfo.imToken, LoginCallBack);
            }
            else
            {
                // The session is already logged in, so the chain skips to loading documents.
                await GetLocalDownloadFile();
            }

        }

        /// <summary>
        /// Any kickout forces a fresh SDK init and login on the next Init. Only a kickout from a
        /// web client notifies the UI.
        /// </summary>
        private static void KickoutCallBack(NIMKickoutResult result)
        {
            _isInited = false;
            if (result.ClientType.Equals(NIMClientType.kNIMClientTypeWeb))
            {
                ForceToLoginOut();
            }
        }

        /// <summary>
        /// Sends the kick-out message first, then hands a popup view model to the UI; the popup's
        /// confirm action just closes it.
        /// </summary>
        private static void ForceToLoginOut()
        {
            Messenger.Default.Send<MessengerTransmissionModel>(new MessengerTransmissionModel(), ConfigurationHelper.LiveKickOut);
            var popupVm = new InformationPopupViewModel
            {
                InfomationText = "直播室链接已断开，请重新进入。\r\n请不要在开启虚拟教室时在浏览器上登录您的账号！",
                IsOpen = true
            };
            popupVm.SetCommiteAction(() =>
                                     {
                                         popupVm.IsOpen = false;
                                     });
            Messenger.Default.Send<MessengerTransmissionModel>(new MessengerTransmissionModel() { TransmissionData = popupVm }, ConfigurationHelper.TokenDeletePopup);

        }

        /// <summary>
        /// Starts the document chain: it loads the local downloads, then requests the first page
        /// with an empty start id, and results arrive in GetDocumentCallBack.
        /// </summary>
        private static async Task GetLocalDownloadFile()
        {
            var localList = await DomentHelper.GetLocalDownloadFile();
            if (localList != null)
            {
                DocumentDowloadList = localList;
                // Keeps only records whose course id equals ClassId, ignoring case. If the helper
                // returns null, the previous list stays.
                DocumentDowloadList = DocumentDowloadList.Where(s => !string.IsNullOrEmpty(s.CourseId) && s.CourseId.Equals(ClassId, StringComparison.OrdinalIgnoreCase)).ToList();
            }

            _isEnd = false;
            DomentHelper.GetTransitionDocumentList("", _maxRecordNumber, GetDocumentCallBack);
        }

        /// <summary>
        /// Events from other login steps are ignored, and only code 200 at the login step counts as
        /// success.
        /// </summary>
        private static async void LoginCallBack(NIMLoginResult result)
        {
            if (result.LoginStep == NIMLoginStep.kNIMLoginStepLogin)
            {
                if ((int)result.Code == 200)
                {
                    _isInited = true;
                    await GetLocalDownloadFile();
                }
                else
                {
                    RaiseInitSuccessEvent(new GlobleInitResponseModel() { Success = false, Reason = "IM登录失败，请重试！" });
                }
            }
        }

        private static async void GetDocumentCallBack(int code, DocTransInfoList list)
        {
            // For a null or empty page, the class data is fetched at once, even when earlier pages
            // already added documents. The code argument is never checked.
            if (list == null || list.Count <= 0)
            {
                await ReadyToOpenClass();
                return;
            }

            foreach (var item in list.TransList)
            {
                if (item.TransitionState.Equals(NIMDocTranscodingState.kNIMDocTranscodingStateCompleted))
                {
                    var fileInfo = FileExtensionInfo.CreateObjectByStr(item.Extension);
                    // Skips documents whose extension can't be parsed or that belong to another
                    // course. This course id comparison is case-sensitive.
                    if (fileInfo == null || string.IsNullOrEmpty(ClassId) || !fileInfo.CourseId.Equals(ClassId))
                    {
                        continue;
                    }

                    var transInfo = new DocumentInfo
                    {
                        TransDocumentInfo = item
                    };
                    // Marks the document as downloaded when a local file has the same Id, ignoring
                    // case.
                    if (DocumentDowloadList != null && DocumentDowloadList.Count > 0)
                    {
                        var localFile = DocumentDowloadList.FirstOrDefault(s => s.Id.Equals(item.ID, StringComparison.OrdinalIgnoreCase));
                        if (localFile != null)
                        {
                            transInfo.IsDownLoad = true;
                            transInfo.LoaclFileInfo = localFile;
                        }
                    }

                    DocumentList.Add(transInfo);
                }
            }


            // For example, a page of 31 items requests the next page starting from the last item's
            // ID, while a page of 30 or fewer ends paging and opens the class.
            if (!_isEnd && list.Count > _maxRecordNumber)
            {
                DomentHelper.GetTransitionDocumentList(list.TransList[list.TransList.Count - 1].ID, _maxRecordNumber, GetDocumentCallBack);
            }
            else
            {
                _isEnd = true;
            }

            if (_isEnd)
            {
                await ReadyToOpenClass();
            }
        }

        /// <summary>
        /// Reports success only when no message was collected. A failed response contributes its
        /// Reason, and a successful one with a null Result contributes the retry message.
        /// Exceptions are written to the console and rethrown.
        /// </summary>
        private static async Task ReadyToOpenClass()
        {
            try
            {
                var returnStr = string.Empty;
                await CommandWrapper.Wrapper<ReadyForClassModel>(async () =>
                    await AgroaService.GetReadyForClassData(TakeClassLogId, TakeClassType)
                    , model =>
                    {
                        if (model.Success)
                        {
                            if (model.Result == null)
                            {
                                returnStr = "未获取到上课数据，请重试！";
                            }

                            ReadyForClassModel = model.Result;
                            if (ReadyForClassModel != null)
                            {
                                // The server's course time index overrides the one passed to Init.
                                CourseIndex = ReadyForClassModel.CourseTimeIndex;
                            }
                        }
                        else
                        {
                            returnStr = model.Reason;
                        }
                    });
                var responseModel = new GlobleInitResponseModel();
                if (!string.IsNullOrEmpty(returnStr))
                {
                    responseModel.Success = false;
                    responseModel.Reason = returnStr;
                }
                else
                {
                    responseModel.Success = true;
                    responseModel.Reason = "初始化成功";
                }
                RaiseInitSuccessEvent(responseModel);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// On failure the previous GiftModels stays and a tooltip message is sent instead.
        /// </summary>
        private static async Task GetGiftInfo()
        {
            await CommandWrapper.Wrapper<List<GiftModel>>(
                        async () => await AgroaService.GetGift()
                        , model =>
                        {
                            if (model.Success)
                            {
                                GiftModels = model.Result;
                            }
                            else
                            {
                                Messenger.Default.Send(new MessengerTransmissionModel()
                                {
                                    ShowMessage = "礼物信息获取失败！"
                                }, ConfigurationHelper.TokenWaterMarkTooltip);
                            }
                        }
                        );
        }

        /// <summary>
        /// No callback is given, so the heartbeat response is discarded.
        /// </summary>
        public static async Task LiveHeartBeatTest()
        {
            await CommandWrapper.Wrapper<object>(
            async () => await AgroaService.LiveHeartBeat(TakeClassLogId)
                , null);
        }

        /// <summary>
        /// The lists are cleared after the notify call. UserBriefRecord must already have been
        /// created by Init, or Clear throws.
        /// </summary>
        public static async Task EndClassNotifyServer()
        {
            await CommandWrapper.Wrapper<object>(
                async () => await AgroaService.TaskClassEnd(TakeClassLogId, TakeClassType)
                , null);

            UserBriefRecord.Clear();
            DocumentDowloadList.Clear();
            DocumentList.Clear();
        }

        /// <summary>
        /// Returns the response model handed to the callback, or null if the callback is not
        /// invoked.
        /// </summary>
        public static async Task<BllResponseDataModel<Object>> TipOffAsync(TipOffType type, String content)
        {
            BllResponseDataModel<Object> returnDataModel = null;
            await CommandWrapper.Wrapper<object>(
        async () => await AgroaService.TipOffTeacher(TakeClassLogId, type, content)
            , model => { returnDataModel = model; });

            return returnDataModel;
        }



        /// <summary>
        /// Invoked with a null sender because the provider is static, and does nothing when there
        /// are no subscribers.
        /// </summary>
        protected static void RaiseInitSuccessEvent(GlobleInitResponseModel responseModel)
        {
            OnInitSuccessEvent?.Invoke(null, responseModel);
        }

        #endregion
    }
}
