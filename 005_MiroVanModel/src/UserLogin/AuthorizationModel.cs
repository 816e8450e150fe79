using System;

namespace MiroVan.Model.UserLogin
{
    /// <summary>
    /// 授权实体类型
    /// </summary>
    public class AuthorizationModel
    {
        /// <summary>
        /// 授权票据(accessToken)
        /// </summary>
        public string access_token { get; set; }
        /// <summary>
        /// 超时时间
        /// </summary>
        public string expires_in { get; set; }
        /// <summary>
        /// 刷新票据(refreshToken)
        /// </summary>
        public string refresh_token { get; set; }
        /// <summary>
        /// 标记
        /// </summary>
        public string token_type { get; set; }
        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime ExpiresTime { get; set; }
    }
}
