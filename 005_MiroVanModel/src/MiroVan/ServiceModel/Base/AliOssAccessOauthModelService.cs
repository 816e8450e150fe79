/*
 * Server-issued temporary OSS credentials: key pair, security token and an expiration kept as a
 * raw string.
 */
namespace MiroVan.ServiceModel.Base
{
    /// <summary>
    /// 阿里云OSS临时授权(服务端)
    /// </summary>
    public class AliOssAccessOauthModelService
    {
        public string accessKeyId { get; set; }

        public string accessKeySecret { get; set; }

        public string securityToken { get; set; }

        public string expiration { get; set; }
    }
}
