namespace MiroVan.Model.Base
{
    public class AliOssAccessOauthModel
    {
        /// <summary>
        /// 阿里OSSid
        /// </summary>
        public string AccessKeyId { get; set; }
        /// <summary>
        /// 阿里OSS密钥
        /// </summary>
        public string AccessKeySecret { get; set; }
        /// <summary>
        /// 阿里OSS加密安全令牌
        /// </summary>
        public string SecurityToken { get; set; }
        /// <summary>
        /// 过期
        /// </summary>
        public string Expiration { get; set; }
    }
}
