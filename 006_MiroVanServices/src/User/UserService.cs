/*
 * Wraps three account calls to the remote API: reading the current user's base info, registering a
 * teacher account, and resetting a forgotten password. Each builds form parameters from the given
 * model and returns the BllWarpper result unchanged.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using Newtonsoft.Json.Linq;
using MiroVan.IServices.User;
using MiroVan.Model;
using MiroVan.Model.UserLogin;
using MiroVan.Services.BllWrapper;

namespace MiroVan.Services.User
{
    public class UserService : IUserService
    {
        /// <summary>
        /// 通过AccessToken获取基本用户信息
        /// </summary>
        /// <returns></returns>
        public async Task<BllResponseDataModel<JToken>> GetUserBaseInfoByAccessToken()
        {
            // No parameters are sent; the returned token is passed through as the result.
            var responseModel = await BllWarpper.Wrapper<JToken, JToken>((token, model) => { model.Result = token; },
                _getUserBaseInfoById);
            return responseModel;
        }

        /// <summary>
        /// 注册用户
        /// </summary>
        /// <param name="userRegister">用户注册模型</param>
        /// <returns></returns>
        public async Task<BllResponseDataModel<dynamic>> UserRegister(UserRegister userRegister)
        {
            // Field names differ from the request keys: Account goes out as phone, ComfirePwd as
            // confirmPassword and ValidateCode as ticketNo. The account type is always Teacher,
            // sent as its integer value.
            var requestParams = new[]
            {
                new KeyValuePair<string, string>("phone", userRegister.Account),
                new KeyValuePair<string, string>("password", userRegister.Password),
                new KeyValuePair<string, string>("confirmPassword", userRegister.ComfirePwd),
                new KeyValuePair<string, string>("ticketNo", userRegister.ValidateCode),
                new KeyValuePair<string, string>("type", ((int) (CommonHelper.UserAccountType.Teacher)).ToString())
            };
            // A null callback is passed, so nothing in this method sets Result.
            var responseModel =
                await BllWarpper.Wrapper<dynamic, dynamic>(null, _userRegisterApiUrl, requestParams);
            return responseModel;
        }


        /// <summary>
        /// 忘记密码
        /// </summary>
        /// <param name="userForgetPwd">忘记密码模型</param>
        /// <returns></returns>
        public async Task<BllResponseDataModel<dynamic>> UserForgetPwd(UserForgetPwd userForgetPwd)
        {
            // The new password is sent as newPwd together with the phone account and validateCode;
            // no confirmation field is included.
            var requestParams = new[]
            {
                new KeyValuePair<string, string>("phone", userForgetPwd.Account),
                new KeyValuePair<string, string>("validateCode", userForgetPwd.ValidateCode),
                new KeyValuePair<string, string>("newPwd", userForgetPwd.Password)
            };
            // As with registration, no result callback is given and the wrapper's response is
            // returned directly.
            var responseModel =
                await BllWarpper.Wrapper<dynamic, dynamic>(null, _userForgetPwdApiUrl, requestParams);
            return responseModel;
        }


        private readonly string _getUserBaseInfoById = "/api/v2/user/app/cacheInfo";
        private readonly string _userRegisterApiUrl = "/api/v1.0/account/register";
        private readonly string _userForgetPwdApiUrl = "/api/v1.0/account/updatePwdByAccount";
    }
}
