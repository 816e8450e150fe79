/*
 * Server-side record of a user in a live room, pairing the Agora uid with the platform user id,
 * name, avatar and account type.
 */
using MiroVan.CommonHelper;

namespace MiroVan.ServiceModel.Agroa
{
    /// <summary>
    /// 直播间用户信息(服务端)
    /// </summary>
    public class AgoraUserInfoModelServices
    {
        public string agoraUid { get; set; }

        public string avatar { get; set; }

        public string name { get; set; }

        public string userId { get; set; }

        public UserAccountType userType { get; set; }
    }
}
