/*
 * Client calls for the live-class flow: fetching class setup data, looking up live and brief user
 * profiles, ending a class, reporting a teacher, listing and giving gifts, and sending heartbeats.
 * Each method builds its form fields and posts them through BllWarpper.Wrapper. Methods that
 * return data map the deserialized service model to a client model with AutoMapper. The others
 * pass no callback and leave Result unset, so callers can rely only on Success and Reason.
 */
using AutoMapper;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using MiroVan.IServices.Live;
using MiroVan.Model;
using MiroVan.Model.Live;
using MiroVan.Model.User;
using MiroVan.Services.BllWrapper;
using MiroVan.Services.Http;
using MiroVan.ServiceModel.Agroa;
using MiroVan.ServiceModel.Live;
using MiroVan.ServiceModel.User;

namespace MiroVan.Services.Live
{
    public class AgroaServices : ILiveService
    {
        /// <summary>
        /// courseId is posted under the field name takeClassLogId. The enum is sent as its numeric
        /// value, so a member with underlying value 2 posts "2".
        /// </summary>
        public async Task<BllResponseDataModel<ReadyForClassModel>> GetReadyForClassData(string courseId, TakeClassType takeClassType)
        {
            const string AgroaGetDynamicKeyApiUrl = "api/v1.0/takeClass/takeClass";

            return await BllWarpper.Wrapper<ReadyForClassModelService, ReadyForClassModel>((service, model) =>
            {
                model.Result = Mapper.Map<ReadyForClassModel>(service);
            }, AgroaGetDynamicKeyApiUrl, new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("takeClassLogId", courseId),
                new KeyValuePair<string, string>("type",Convert.ToInt32(takeClassType).ToString())
            });
        }

        /// <summary>
        /// Posts only the uid and maps the returned service model to AgoraUserInfoModel.
        /// </summary>
        public async Task<BllResponseDataModel<AgoraUserInfoModel>> GetStudentAgoraInfoUserInfo(string uid)
        {
            const string AgoraGetUserInfoByUid = "/api/v1.0/account/liveUserInfo";

            return await BllWarpper.Wrapper<AgoraUserInfoModelServices, AgoraUserInfoModel>((service, model) =>
            {
                model.Result = Mapper.Map<AgoraUserInfoModel>(service);
            }, AgoraGetUserInfoByUid, new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("uid", uid)
            });
        }

        public async Task<BllResponseDataModel<object>> TaskClassEnd(string takeClassLogId, TakeClassType type)
        {
            const string AgoraEndClassApiUrl = "/api/v1.0/takeClass/takeClassEnd";

            // The result is read as a JToken and then discarded, so only Success and Reason tell
            // whether the class was ended.
            return await BllWarpper.Wrapper<JToken, object>(null, AgoraEndClassApiUrl, new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("takeClassLogId", takeClassLogId),
                new KeyValuePair<string, string>("type",Convert.ToInt32(type).ToString())
            });
        }

        /// <summary>
        /// Sends the user id under the field name "id" to a v2 path and maps the reply to
        /// UserBriefInfo.
        /// </summary>
        public async Task<BllResponseDataModel<UserBriefInfo>> GetStudentBriefInfoByUserId(string userId)
        {
            const string GetUserBriefInfoByUserid = "/api/v2/user/common/public";

            return await BllWarpper.Wrapper<UserBriefInfoServicel, UserBriefInfo>((service, model) =>
            {
                model.Result = Mapper.Map<UserBriefInfo>(service);
            }, GetUserBriefInfoByUserid, new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("id",userId)
            });
        }

        /// <summary>
        /// Posts three fields, with content sent as given; FormUrlEncodedContent escapes it for the
        /// form body.
        /// </summary>
        public async Task<BllResponseDataModel<object>> TipOffTeacher(string takeClassLogId, TipOffType tipOffType, string content)
        {
            const string TipOffApiUrl = "/api/v1.0/report/publish";

            return await BllWarpper.Wrapper<object, object>(null, TipOffApiUrl, new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("takeClassLogId", takeClassLogId),
                new KeyValuePair<string, string>("type",Convert.ToInt32(tipOffType).ToString()),
                new KeyValuePair<string, string>("content",content)
            });
        }

        public async Task<BllResponseDataModel<List<GiftModel>>> GetGift()
        {
            const string GetAllGiftApiUrl = "/api/v1.0/gift/all";

            // The reply deserializes straight into the client list type without mapping, so an
            // empty JSON array gives an empty list.
            return await BllWarpper.Wrapper<List<GiftModel>, List<GiftModel>>((service, model) =>
            {
                model.Result = service;
            }, GetAllGiftApiUrl, null);
        }

        public async Task<BllResponseDataModel<object>> GivingGift(string giftId, string teacherId)
        {
            const string GivingGiftApiUrl = "/api/v1.0/gift/give";

            // Only the outcome matters here, since no callback fills Result.
            return await BllWarpper.Wrapper<object, object>(null, GivingGiftApiUrl, new KeyValuePair<string, string>[]
                {
                    new KeyValuePair<string, string>("giftId", giftId),
                    new KeyValuePair<string, string>("teacherId", teacherId)
                });
        }
        /// <summary>
        /// The class log id is posted under the field name classId, unlike the takeClassLogId field
        /// the other class calls use.
        /// </summary>
        public async Task<BllResponseDataModel<object>> LiveHeartBeat(string takeClassLogId)
        {
            const string LiveHeartBeatTestApiUrl = "/api/v1.0/takeClass/liveHeartbeat";

            return await BllWarpper.Wrapper<object, object>(null, LiveHeartBeatTestApiUrl, new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("classId", takeClassLogId)
            });
        }
    }
}
