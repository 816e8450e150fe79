/*
 * Holds one HttpClient shared by the whole process, pointed at the configured base URL with a
 * five-second timeout, and keeps the current login tokens beside it. Callers take the client from
 * GetHttpClient, which puts the XMLHttpRequest marker and the current access token into the
 * default headers before handing it out. Assigning AuthorizationModel flags the token as new so
 * the next GetHttpClient call replaces the header. RefreshAccessToken trades the refresh token for
 * fresh tokens and rewrites the header itself. Each change to the default headers happens under
 * HeaderLock, because those headers are shared by all requests.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using MiroVan.CommonHelper;
using MiroVan.Model.UserLogin;

namespace MiroVan.Services.Http
{
    public class HttpClientContainer
    {
        private static readonly HttpClient HttpClient;
        private static readonly object HeaderLock = new object();
        private static AuthorizationModel _authorizationModel;
        /// <summary>
        /// Set by the AuthorizationModel setter and cleared once GetHttpClient has copied the token
        /// into the header; RefreshAccessToken writes the backing field directly and leaves this
        /// flag alone.
        /// </summary>
        private static bool _isRefreshedToekn;

        public static AuthorizationModel AuthorizationModel
        {
            get { return _authorizationModel; }
            set
            {
                _authorizationModel = value;
                _isRefreshedToekn = true;
            }
        }

        static HttpClientContainer()
        {
            HttpClient = new HttpClient
            {
                BaseAddress = new Uri(ConfigurationHelper.RequestBaseUrl),
                Timeout = TimeSpan.FromSeconds(5),
            };
        }

        public static async Task<HttpClient> GetHttpClient(bool isRefreshToken = false)
        {
            await Task.Delay(0);

            lock (HeaderLock)
            {
                if (!HttpClient.DefaultRequestHeaders.Contains("X-Requested-With"))
                {
                    HttpClient.DefaultRequestHeaders.Add("X-Requested-With", "XMLHttpRequest");
                }

                //如果没有Authorization 则添加Authorization或者刷新AccessToken并且添加Authorization
                if ((AuthorizationModel != null)&&(!HttpClient.DefaultRequestHeaders.Contains("Authorization")||_isRefreshedToekn))
                {
                    // Reached when a model is present and either no Authorization header exists
                    // yet or a new model was assigned; the old header is removed first because Add
                    // would append a second value rather than replace it.
                    if (HttpClient.DefaultRequestHeaders.Contains("Authorization"))
                    {
                        HttpClient.DefaultRequestHeaders.Remove("Authorization");
                    }
                    // The raw access_token is the whole header value, with no scheme word in front
                    // of it.
                    HttpClient.DefaultRequestHeaders.Add("Authorization", AuthorizationModel.access_token);
                    _isRefreshedToekn = false;
                }
            }
            return HttpClient;
        }

        public static async Task<bool> RefreshAccessToken()
        {
            // Form body of a refresh_token grant; it reads _authorizationModel.refresh_token, so a
            // model must have been assigned first.
            KeyValuePair<string, string>[] postParams =
            {
                new KeyValuePair<string, string>("client_id", "mobile"),
                new KeyValuePair<string, string>("client_secret", "YOUR_CLIENT_SECRET"),
                new KeyValuePair<string, string>("grant_type", "refresh_token"),
                new KeyValuePair<string, string>("refresh_token", _authorizationModel.refresh_token)
            };
            lock (HeaderLock)
            {
                if (!HttpClient.DefaultRequestHeaders.Contains("X-Requested-With"))
                {
                    HttpClient.DefaultRequestHeaders.Add("X-Requested-With", "XMLHttpRequest");
                }
            }
            HttpContent formUrlEncodedContent = new FormUrlEncodedContent(postParams);
            using (var responseData = await HttpClient.PostAsync("/oauth/token", formUrlEncodedContent))
            {
                if (responseData.IsSuccessStatusCode)
                {
                    var responseString = await responseData.Content.ReadAsStringAsync();
                    // On success the whole token model is replaced, and ExpiresTime is derived
                    // from expires_in through Utils.GetExprieTime.
                    _authorizationModel = JObject.Parse(responseString).ToObject<AuthorizationModel>();
                    _authorizationModel.ExpiresTime =
                        Utils.GetExprieTime(Convert.ToInt32(_authorizationModel.expires_in));
                    lock (HeaderLock)
                    {
                        HttpClient.DefaultRequestHeaders.Remove("Authorization");
                        HttpClient.DefaultRequestHeaders.Add("Authorization", _authorizationModel.access_token);
                    }

                    return true;
                }
            }
            // A non-success status returns false and keeps the old tokens and header; an exception
            // from the post itself, such as the five-second timeout, reaches the caller.
            return false;
        }
    }
}
