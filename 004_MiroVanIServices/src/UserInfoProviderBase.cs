/*
 * Keeps the signed-in user's account type and base info in memory and reloads them through
 * IUserService. The static CurrentUser lets the rest of the program share one instance. The
 * constructor and RefreshUserInfo both end in Refresh, which fetches the token's user info,
 * converts it to UserBaseInfo and keeps it only when its type matches the expected account type.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using MiroVan.CommonHelper;
using MiroVan.IServices.User;
using MiroVan.Model;
using MiroVan.Model.UserInfo;

namespace MiroVan.IServices
{
    /// <summary>
    /// 利用内存存储当前页面需要的用户数据
    /// </summary>
    public class UserInfoProviderBase
    {
        /// <summary>
        /// 当前用户token
        /// </summary>
        private string _userToken;

        /// <summary>
        /// 用户信息Bll
        /// </summary>
        private IUserService _userBll;

        /// <summary>
        /// 系统常用的当前用户对象
        /// </summary>
        public static UserInfoProviderBase CurrentUser { get; set; }

        /// <summary>
        /// 用户账号类型
        /// </summary>
        public UserAccountType UserType { get;private set; }

        /// <summary>
        /// Refresh assigns this only after a successful fetch with a matching type; a failed
        /// refresh leaves the previous value.
        /// </summary>
        public UserBaseInfo UserBaseInfo { get; set; }

        /// <summary>
        /// Leaves the service null, so Refresh throws until RefreshUserInfo supplies both a token
        /// and a service.
        /// </summary>
        public UserInfoProviderBase() { }

        /// <summary>
        /// 优先使用此构造函数
        /// </summary>
        /// <param name="userType"></param>
        /// <param name="userToken"></param>
        /// <param name="userBll"></param>
        /// <param name="isRefresh">数据是否有变动</param>
        public UserInfoProviderBase(UserAccountType userType, string userToken, IUserService userBll, bool isRefresh = false)
        {
            _userToken = userToken;
            _userBll = userBll;
            UserType = userType;
            if (isRefresh)
            {
                // Not awaited, so the constructor returns before the fetch finishes and
                // UserBaseInfo may still be unset.
                Refresh();
            }
        }

        /// <summary>
        /// 刷新用户数据信息
        /// </summary>
        /// <param name="userType"></param>
        /// <param name="userToken"></param>
        /// <param name="userBll"></param>
        /// <returns></returns>
        public async Task<BllResponseDataModel<JToken>> RefreshUserInfo(UserAccountType userType, string userToken = "", IUserService userBll = null)
        {
            UserType = userType;
            // Token and service are replaced only as a pair; with either missing, the stored ones
            // are reused and only the account type changes.
            if (!string.IsNullOrEmpty(userToken) && userBll != null)
            {
                _userToken = userToken;
                _userBll = userBll;
            }
            return await Refresh();
        }

        private async Task<BllResponseDataModel<JToken>> Refresh()
        {
            if (_userBll == null)
            {
                throw new NotImplementedException("请给定IUser");
            }
            var result = await _userBll.GetUserBaseInfoByAccessToken();
            if (!result.Success)
            {
                return result;
            }
            try
            {
                var uInfo = result.Result.ToObject<UserBaseInfo>();
                // A type mismatch is reported as a failed login and UserBaseInfo is not updated.
                if (UserType !=uInfo.type)
                {
                    result.Success = false;
                    result.Reason = "账号密码不正确";
                    return result;
                }
                UserBaseInfo = uInfo;
                return result;
            }
            catch (Exception ex)
            {
                // Conversion errors become a failed result carrying the exception message instead
                // of propagating.
                result.Success = false;
                result.Reason = ex.Message;
                return result;
            }
        }
    }
}
