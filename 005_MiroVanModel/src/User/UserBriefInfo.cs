using MiroVan.CommonHelper;

namespace MiroVan.Model.User
{
    /// <summary>
    /// 用户基础信息
    /// </summary>
    public class UserBriefInfo
    {
        /// <summary>
        /// 用户的名称
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 用户头像
        /// </summary>
        public string UserAvater { get; set; }

        /// <summary>
        /// 用户类型
        /// </summary>
        public UserAccountType UserType { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 用户是否在线，在线为true
        /// </summary>
        public bool IsUserOnline { get; set; }
    }
}
