/*
 * Signs each outgoing POST before it leaves the handler pipeline. Every request gets a new
 * timestamp and nonce, and its form fields are merged with these and with the configured app id
 * and secret. GetContentFromRequest reads the form body, OrganizeUrlAndParameter sorts the fields
 * into a path-plus-query string, and SendAsync encodes and hashes that string and adds the
 * headers. Per-request values live in instance fields, so the whole sequence runs under _signLock
 * to keep concurrent sends from mixing them. Any other method is refused with
 * NotSupportedException.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Linq;
using System.Security.Cryptography;
using System.Collections.Specialized;
using MiroVan.CommonHelper;

namespace MiroVan.Services.Http
{
    /// <summary>
    /// 发送请求之前为请求加上签名
    /// </summary>
    public class SignHttpMessageHandler : HttpClientHandler
    {
        /// <summary>
        /// Refilled by InitData at the start of every send and read only inside _signLock.
        /// </summary>
        private string _timeStamp;
        private string _nounce;
        private string _appId;
        private string _type;
        private string _appSecrect;
        private readonly object _signLock = new object();

        /// <summary>
        /// 初始化请求中的数据
        /// </summary>
        private void InitData()
        {
            var startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Milliseconds from 1970-01-01, shifted into local time, until now, printed by the "#"
            // format as a whole number with no decimals.
            _timeStamp = (DateTime.Now - startTime).TotalMilliseconds.ToString("#", System.Globalization.CultureInfo.CurrentCulture);
            _nounce = Utils.MD5Encrypt(Utils.MD5Encrypt(Utils.GetRandom(9)));
            _appId = ConfigurationHelper.SignAppId;
            _type = ConfigurationHelper.EquipmentType;
            _appSecrect = ConfigurationHelper.SignAppSecrect;
        }
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            lock (_signLock)
            {
                InitData();
                //目前只对Post请求进行验签
                if (request.Method != HttpMethod.Post)
                {
                    throw new NotSupportedException("不支持非Post方法！");
                }

                //获取请求中的所有参数
                var nameValueCollection = GetContentFromRequest(request);
                nameValueCollection.Add("timestamp", _timeStamp);
                nameValueCollection.Add("nounce", _nounce.ToUpper());
                nameValueCollection.Add("appId", _appId);
                // The secret takes part in the signature but, unlike the other three values, is
                // never sent as a header.
                nameValueCollection.Add("appSecret", _appSecrect);
                var url = request.RequestUri.AbsolutePath;
                // Chain: build path?key=value&..., URL-encode it as UTF-8, upper-case, MD5,
                // upper-case, MD5 again; the header then holds that hash upper-cased. Upper-casing
                // after encoding fixes the case of the escapes' hex digits, so the hashed text
                // does not depend on the encoder.
                var requestSignatures = Utils.MD5Encrypt(Utils.MD5Encrypt(HttpUtility.UrlEncode(OrganizeUrlAndParameter(url, nameValueCollection),Encoding.UTF8)?.ToUpper()).ToUpper());

                request.Headers.Add("timestamp", _timeStamp);
                request.Headers.Add("nounce", _nounce.ToUpper());
                request.Headers.Add("appId", _appId);
                request.Headers.Add("sign", requestSignatures.ToUpper());
            }

            return base.SendAsync(request, cancellationToken);
        }

        /// <summary>
        /// 从请求中获取相关参数和值
        /// </summary>
        /// <param name="request">Request对象</param>
        /// <returns>参数和值的集合</returns>
        private NameValueCollection GetContentFromRequest(HttpRequestMessage request)
        {
            var nvc = new NameValueCollection();
            try
            {
                // A request without content signs only the added fields; a body that cannot be
                // read as form data becomes a NotImplementedException carrying the original
                // message, and waiting on Result blocks the calling thread.
                nvc = request.Content == null ? new NameValueCollection() : request.Content.ReadAsFormDataAsync().Result;
            }
            catch (Exception exception)
            {
                throw new NotImplementedException(exception.Message);
            }
            return nvc ?? new NameValueCollection();
        }

        /// <summary>
        /// 组合后的字符串需要Encode一次、大写后再Encode
        /// </summary>
        /// <param name="requestUrl">URL</param>
        /// <param name="nameValueCollection">NameValueCollection键值集合</param>
        /// <returns></returns>
        /// <notice>经过Encode后的大小写就不确定了可以是大写也可以是小写，当被转成UTF8格式后由于被URL编码过会导致编码最后的结果和程序集的逻辑函数结果不一致，所以之前被编码后变成大写的再编码一次大写</notice>
        private string OrganizeUrlAndParameter(string requestUrl, NameValueCollection nameValueCollection)
        {
            var url = new StringBuilder(requestUrl);
            // Keys are sorted before joining, so the order fields were added in does not matter:
            // for path /p with b=2 and a=1 the result is /p?a=1&b=2, and an empty collection gives
            // just /p.
            var dic = ExtensionMethod.ToDictionary<string, string>(nameValueCollection)
                .OrderBy(property => property.Key).ToDictionary(pair => pair.Key, pair => pair.Value);
            var checkAdd = true;
            foreach (var item in dic)
            {
                if (checkAdd)
                {
                    url.Append("?");
                    checkAdd = false;
                    url.AppendFormat("{0}={1}", item.Key, item.Value);
                }
                else
                {
                    url.AppendFormat("&{0}={1}", item.Key, item.Value);
                }
            }
            return url.ToString();
        }
    }
}
