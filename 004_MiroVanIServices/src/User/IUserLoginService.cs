using System.Threading;
using System.Threading.Tasks;
using MiroVan.Model;
using MiroVan.Model.UserLogin;

namespace MiroVan.IServices.User
{
    /// <summary>
    /// 用户登录接口
    /// </summary>
    public interface IUserLoginService
    {
        /// <summary>
        /// 使用账号密码登录
        /// </summary>
        /// <param name="userLoginModel"></param>
        /// <param name="tokenSource"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<UserLoginSuccessInfo>> LoginByUserAccount(UserLogin userLoginModel, CancellationTokenSource tokenSource);

        /// <summary>
        /// 刷新token
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="refreshToken"></param>
        /// <param name="grantType"></param>
        /// <param name="clientSecret"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<AuthorizationModel>> RefreshAccessToken(string clientId, string refreshToken, string grantType = "refresh_token", string clientSecret = "app_client");
    }
}
