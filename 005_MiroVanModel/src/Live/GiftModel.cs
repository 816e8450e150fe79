using Newtonsoft.Json;
using System;
using MiroVan.ServiceModel;

namespace MiroVan.Model.Live
{
    /// <summary>
    /// 礼物实体
    /// </summary>
    public class GiftModel
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        [JsonProperty("createTime")]
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// 礼物ID
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// 礼物图片存储地址
        /// </summary>
        [JsonProperty("imageUrl")]
        public string ImageUrl { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [JsonProperty("modifyTime")]
        [JsonConverter(typeof(UnixTimeSpanToDateTimeConvert))]
        public DateTime ModifyTime { get; set; }
        /// <summary>
        /// 兑换小马币数量
        /// </summary>
        [JsonProperty("monkeyCoin")]
        public int MonkeyCoin { get; set; }

        /// <summary>
        /// 礼物名称
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// 排序字段
        /// </summary>
        [JsonProperty("sortFiled")]
        public string SortFiled { get; set; }
    }
}
