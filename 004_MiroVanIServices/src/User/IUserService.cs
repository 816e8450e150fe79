/*
 * Declares user operations: reading the base info bound to the current access token as raw JSON,
 * registering a new user, and resetting a forgotten password, each returning an async result.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using MiroVan.Model;

namespace MiroVan.IServices.User
{
    /// <summary>
    /// 用户逻辑层
    /// </summary>
    public interface IUserService
    {
        /// <summary>
        /// 获取Token对应的用户基础信息
        /// </summary>
        /// <returns></returns>
        Task<BllResponseDataModel<JToken>> GetUserBaseInfoByAccessToken();

        Task<BllResponseDataModel<object>> UserRegister(Model.UserLogin.UserRegister userRegister);

        Task<BllResponseDataModel<object>> UserForgetPwd(Model.UserLogin.UserForgetPwd userForgetPwd);
    }
}
