/*
 * Wraps four account and utility endpoints as async calls. Each one hands a relative URL and
 * optional form fields to BllWarpper.Wrapper, which posts the request, retries and unwraps the
 * JSON envelope into Success and Reason. The callbacks only copy or map the deserialized result
 * into the response model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using MiroVan.IServices.Base;
using MiroVan.Model;
using MiroVan.Model.Base;
using MiroVan.Services.Http;
using MiroVan.ServiceModel.Base;
using MiroVan.Services.BllWrapper;

namespace MiroVan.Services.Base
{
    public class BaseService : IBaseService
    {
        /// <summary>
        /// Relative paths: HttpClient resolves them against the BaseAddress of the client that
        /// HttpClientContainer hands out.
        /// </summary>
        private const string RegisterSendMsgApiUrl = "/api/v1.0/account/sendRegTicket";
        private const string ModifyPwdSendMsgApiUrl = "/api/v1.0/account/sendTicketForForgetPwd";
        private const string ServerCurrentTimeApiUrl = "/api/v1.0/time/now";
        private const string AliOssAauthApiUrl = "/api/v1.0/oss/auth";
        /// <summary>
        /// Posts the phone number as the single form field "phone", and the string that the server
        /// puts in result is returned unchanged.
        /// </summary>
        public async Task<BllResponseDataModel<string>> SendRegisterMsg(string phone)
        {
            return await BllWarpper.Wrapper<string, string>((o, model) =>
            {
                model.Result = o;
            }, RegisterSendMsgApiUrl, new[] { new KeyValuePair<string, string>("phone", phone) });
        }

        public async Task<BllResponseDataModel<string>> SendModifyPwdsMsg(string phone)
        {
            return await BllWarpper.Wrapper<string, string>((o, model) =>
            {
                model.Result = o;
            }, ModifyPwdSendMsgApiUrl, new[] { new KeyValuePair<string, string>("phone", phone) });
        }

        /// <summary>
        /// Sends no form fields, so the POST has no body, and the result deserializes straight into
        /// TimeModel.
        /// </summary>
        public async Task<BllResponseDataModel<TimeModel>> GetServerCurrentTime()
        {
            return await BllWarpper.Wrapper<TimeModel, TimeModel>((o, model) =>
            {
                model.Result = o;
            }, ServerCurrentTimeApiUrl, null);
        }

        /// <summary>
        /// The reply is first deserialized into the service-layer model and then mapped by
        /// AutoMapper. If mapping throws inside the callback, Wrapper's general catch reports a
        /// failed call carrying the exception message.
        /// </summary>
        public async Task<BllResponseDataModel<AliOssAccessOauthModel>> AliOssAauth(string bucket)
        {
            return await BllWarpper.Wrapper<AliOssAccessOauthModelService, AliOssAccessOauthModel>((o, model) =>
            {
                model.Result = AutoMapper.Mapper.Map<AliOssAccessOauthModel>(o);
            }, AliOssAauthApiUrl, new[] { new KeyValuePair<string, string>("bucket", bucket) });
        }
    }
}
