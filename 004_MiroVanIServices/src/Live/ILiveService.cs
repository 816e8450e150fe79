using System.Collections.Generic;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using MiroVan.Model;
using MiroVan.Model.Live;
using MiroVan.Model.User;

namespace MiroVan.IServices.Live
{
    /// <summary>
    /// 直播逻辑层
    /// </summary>
    public interface ILiveService
    {
        /// <summary>
        /// 获取准备上课数据
        /// </summary>
        /// <returns></returns>
        Task<BllResponseDataModel<ReadyForClassModel>> GetReadyForClassData(string courseId, TakeClassType takeClassType);

        /// <summary>
        /// 获取对自己Agora用户信息
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<AgoraUserInfoModel>> GetStudentAgoraInfoUserInfo(string uid);

        /// <summary>
        /// 结束或取消上课
        /// </summary>
        /// <param name="takeClassLogId"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<object>> TaskClassEnd(string takeClassLogId, TakeClassType type);

        /// <summary>
        /// 获取课程学生信息
        /// </summary>
        /// <returns></returns>
        Task<BllResponseDataModel<UserBriefInfo>> GetStudentBriefInfoByUserId(string userId);

        /// <summary>
        /// 举报老师
        /// </summary>
        /// <param name="takeClassLogId">上课记录ID</param>
        /// <param name="tipOffType">举报类型</param>
        /// <param name="content">其他备注</param>
        /// <returns></returns>
        Task<BllResponseDataModel<object>> TipOffTeacher(string takeClassLogId,TipOffType tipOffType,string content);

        /// <summary>
        /// 获取礼物
        /// </summary>
        /// <returns></returns>
        Task<BllResponseDataModel<List<GiftModel>>> GetGift();

        /// <summary>
        /// 赠送礼物
        /// </summary>
        /// <returns></returns>
        Task<BllResponseDataModel<object>> GivingGift(string giftId,string teacherId);

        /// <summary>
        /// 上课心跳包
        /// </summary>
        /// <param name="takeClassLogId"></param>
        /// <returns></returns>
        Task<BllResponseDataModel<object>> LiveHeartBeat(string takeClassLogId);
    }
}
