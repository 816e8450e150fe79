/*
 * Holds one live-classroom participant's picture, name, title, identifiers and account level. Most
 * properties store whatever they are given. Only UserTitle has a guarded setter, which accepts
 * just the two title strings "老师" and "学生".
 */
using MiroVan.CommonHelper;
using GalaSoft.MvvmLight;

namespace MiroVan.Model.Live
{
    /// <summary>
    /// 参加声网在线课堂的用户信息
    /// </summary>
    public class AgoraUserInfoModel : ObservableObject
    {
        /// <summary>
        /// 用户头像
        /// </summary>
        public string UserAvater { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 用户标题
        /// </summary>
        public string UserTitle
        {
            get { return _userTitle; }
            set
            {
                // Any other value, including null or an empty string, is ignored without error.
                // The title then keeps its previous value, which is null until an accepted string
                // is set. For example, assigning "Teacher" leaves it unchanged.
                if (value != "老师" && value != "学生")
                {
                    return;
                }
                _userTitle = value;
            }
        }
        /// <summary>
        /// 用户id
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// 用户声网ID
        /// </summary>
        public string AgoraUid { get; set; }
        /// <summary>
        /// 用户级别
        /// </summary>
        public UserAccountType UserType { get; set; }
        private string _userTitle;//用户标题

    }
}
