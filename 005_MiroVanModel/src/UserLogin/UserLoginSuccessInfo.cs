using Newtonsoft.Json;
using System;
using MiroVan.CommonHelper;
using MiroVan.ServiceModel;

namespace MiroVan.Model.UserLogin
{
    /// <summary>
    /// 账户信息 登录成功时返回信息
    /// </summary>
    public class UserLoginSuccessInfo
    {
        /// <summary>
        /// 用户id
        /// </summary>
        public string id;
        /// <summary>
        /// 登录手机号
        /// </summary>
        public string phone;
        /// <summary>
        /// 登陆密码
        /// </summary>
        public string password;
        /// <summary>
        /// 账户注册时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime registerTime;
        /// <summary>
        /// 上次登录时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime lastloginTime;
        /// <summary>
        /// 账户状态 1正常 2禁用 3不存在
        /// </summary>
        public UserAccountState status;
        /// <summary>
        /// 账户类型 老师 学生
        /// </summary>
        public UserAccountType type;
        /// <summary>
        /// 交易密码
        /// </summary>
        public string tradePassword;
    }
}
