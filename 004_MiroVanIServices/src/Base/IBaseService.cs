using MiroVan.Model;
using System.Threading.Tasks;
using MiroVan.Model.Base;

namespace MiroVan.IServices.Base
{
    /// <summary>
    /// 基类逻辑层
    /// </summary>
    public interface IBaseService
    {
        /// <summary>
        /// 发送注册短信验证码
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<string>> SendRegisterMsg(string phone);

        /// <summary>
        /// 修改密码验证码
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<string>> SendModifyPwdsMsg(string phone);

        /// <summary>
        /// 获取服务器当前时间
        /// </summary>
        /// <returns></returns>
        Task<BllResponseDataModel<TimeModel>> GetServerCurrentTime();

        /// <summary>
        /// 获取阿里云授权信息
        /// </summary>
        /// <param name="bucket"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<AliOssAccessOauthModel>> AliOssAauth(string bucket);
    }
}
