/*
 * Deserialisation target for a teacher's attached coin, rank and deposit record. Most value fields
 * are nullable, so an absent key stays null instead of defaulting to zero or false.
 */
using Newtonsoft.Json;
using System;
using MiroVan.ServiceModel;

namespace MiroVan.Model.UserInfo
{
    /// <summary>
    /// 用户附属老师信息
    /// </summary>
    public class UserAttachTeacherInfo
    {
        public string id { get; set; }
        /// <summary>
        /// Unlike the student record, coins are decimal?, so callers must handle null before doing
        /// arithmetic.
        /// </summary>
        public decimal? monkeyCoin { get; set; }
        public string rankId { get; set; }
        /// <summary>
        /// 小马币等级名称
        /// </summary>
        public string rankName { get; set; }
        /// <summary>
        /// 小马币等级排名
        /// </summary>
        public string rankNo { get; set; }
        /// <summary>
        /// 小马币等级图标
        /// </summary>
        public string rankImageUrl { get; set; }
        /// <summary>
        /// 是否已经支付保证金
        /// </summary>
        public bool? isPayDeposit { get; set; }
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
        /// 保证金订单ID
        /// </summary>
        public string orderId { get; set; }
        /// <summary>
        /// 学习币
        /// </summary>
        public string experienceValue { get; set; }
        /// <summary>
        /// The converter is applied to DateTime?, so a missing timestamp leaves createTime null
        /// rather than DateTime.MinValue.
        /// </summary>
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime? createTime { get; set; }
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime? modifyTime { get; set; }
    }
}
