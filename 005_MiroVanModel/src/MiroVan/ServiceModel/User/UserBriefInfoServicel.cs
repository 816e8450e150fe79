/*
 * Server-side public profile of a user: id, nickname, avatar and account type.
 */
using MiroVan.CommonHelper;

namespace MiroVan.ServiceModel.User
{
    /// <summary>
    /// 用户公开信息(服务端)
    /// </summary>
    public class UserBriefInfoServicel
    {
        public string id { get; set; }

        public string nickName { get; set; }

        public string avatar { get; set; }

        public UserAccountType type { get; set; }
    }
}
