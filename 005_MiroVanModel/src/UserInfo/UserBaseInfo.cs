using System;
using MiroVan.CommonHelper;
using Newtonsoft.Json;
using MiroVan.ServiceModel;

namespace MiroVan.Model.UserInfo
{
    /// <summary>
    /// 基础的用户信息
    /// </summary>
    public class UserBaseInfo
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string id { get; set; }

        #region 账户基本信息
        /// <summary>
        /// 手机号
        /// </summary>
        public string phone { get; set; }

        /// <summary>
        /// 注册时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime? registerTime { get; set; }

        /// <summary>
        /// 最后登录时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime? lastLoginTime { get; set; }

        /// <summary>
        /// 即时通信（IM）token
        /// </summary>
        public string imToken { get; set; }

        /// <summary>
        /// 账户状态
        /// </summary>
        public byte status { get; set; }

        /// <summary>
        /// 账户类型 老师 学生
        /// </summary>
        public UserAccountType type { get; set; }
        #endregion

        #region 基本的个人信息
        /// <summary>
        /// 账户余额
        /// </summary>
        public decimal? money { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string realName { get; set; }

        /// <summary>
        /// 性别, 1:男, 2:女
        /// </summary>
        public GenderType gender { get; set; }

        /// <summary>
        /// 头像地址
        /// </summary>
        public string avatar { get; set; }

        /// <summary>
        /// 封面地址
        /// </summary>
        public string coverUrl { get; set; }

        /// <summary>
        /// 个性签名
        /// </summary>
        public string personalSignature { get; set; }

        /// <summary>
        /// 省份编号
        /// </summary>
        public string provinceId { get; set; }
        /// <summary>
        /// 省份名称
        /// </summary>
        public string provinceName { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string nickName { get; set; }

        /// <summary>
        /// 城市编号
        /// </summary>
        public string cityId { get; set; }
        /// <summary>
        /// 城市名称
        /// </summary>
        public string cityName { get; set; }
        #endregion

        #region 小马币及积分字段
        /// <summary>
        /// 小马币
        /// </summary>
        public decimal? monkeyCoin { get; set; }

        /// <summary>
        /// 小馬幣等級編号
        /// </summary>
        public string rankId { get; set; }

        /// <summary>
        /// 体验币
        /// </summary>
        public decimal? freeCoin { get; set; }

        /// <summary>
        /// 学习币
        /// </summary>
        public decimal? experienceValue { get; set; }
        #endregion

        #region 直播相关
        /// <summary>
        /// 直播课程总数量
        /// </summary>
        public int courseTotalNum { set; get; }
        /// <summary>
        /// 粉丝总数量
        /// </summary>
        public int countFans { get; set; }
        /// <summary>
        /// 个人简介
        /// </summary>
        public string personalResume { get; set; }
        /// <summary>
        /// 完整信息的百分数
        /// </summary>
        public int currentInfoPercent { get; set; }
        /// <summary>
        /// 评分
        /// </summary>
        public float score { get; set; }
        /// <summary>
        /// (小马币)等级
        /// </summary>
        public int rankNo { get; set; }
        /// <summary>
        ///(小马币)等级名称
        /// </summary>
        public string rankName { get; set; }
        /// <summary>
        ///(小马币)等级头像
        /// </summary>
        public string rankImageUrl { get; set; }
        #endregion

        #region 学生账户附加属性
        /// <summary>
        /// 年级描述
        /// </summary>
        public string gradeName { get; set; }
        /// <summary>
        /// 学校
        /// </summary>
        public string schoolName { get; set; }
        /// <summary>
        /// 家长手机
        /// </summary>
        public string parentPhone { get; set; }
        /// <summary>
        /// 年级ID
        /// </summary>
        public string gradeId { get; set; }
        #endregion

        #region 老师账户附加属性
        /// <summary>
        /// 渠道(来自老师入住时填写的字段)
        /// </summary>
        public string channel { get; set; }
        /// <summary>
        /// 机构id
        /// </summary>
        public string agencyId { get; set; }
        /// <summary>
        /// 年级描述
        /// </summary>
        public string gradeScope { get; set; }
        /// <summary>
        /// 科目描述
        /// </summary>
        public string subjectName { get; set; }
        /// <summary>
        /// 科目Id
        /// </summary>
        public string subjectId { get; set; }
        /// <summary>
        /// 机构名称
        /// </summary>
        public string orgName { get; set; }
        /// <summary>
        /// 直播房间ID，用于实时直播通信，退出App后会自动离开房间， 
        /// </summary>
        public string roomId { get; set; }
        /// <summary>
        /// 是否可线下授课
        /// </summary>
        public bool canOffline { get; set; }
        /// <summary>
        /// 认证类型 1个人 2机构
        /// </summary>
        public byte certType { get; set; }
        /// <summary>
        /// 老师认证类型
        /// </summary>
        public TeacherCerficateType certStatus { get; set; }

        #region 个人的扩展信息

        /// <summary>
        /// 视频地址
        /// </summary>
        public string shortVideoUrl { get; set; }
        public string thumbUrl { get; set; }
        /// <summary>
        /// 是否已经支付保证金
        /// </summary>
        public byte? isPayDeposit { get; set; }
        /// <summary>
        /// 支付保证金时间
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime? payDepositTime { get; set; }
        /// <summary>
        /// 支付保证金
        /// </summary>
        public decimal? deposit { get; set; }
        /// <summary>
        /// 保证金图标
        /// </summary>
        public string depositIcon { get; set; }
        /// <summary>
        /// 保证金订单ID
        /// </summary>
        public string depositOrderId { get; set; }
        #endregion

        #endregion
    }
}
