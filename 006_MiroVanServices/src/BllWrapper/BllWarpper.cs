/*
 * Posts form-encoded requests through a client from HttpClientContainer, with bounded retries, and
 * turns each reply into a BllResponseDataModel. The generic Wrapper reads a JSON envelope of
 * success, reason and result, refreshes the access token on error code 10401, and passes the typed
 * result to a caller callback. The non-generic Wrapper returns the raw body as text. Both count
 * failed HTTP statuses and exceptions against ConfigurationHelper.ErrRetryTimes, and both stop at
 * once on cancellation.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using MiroVan.CommonHelper;
using MiroVan.Model;

namespace MiroVan.Services.BllWrapper
{
    public class BllWarpper
    {
        /// <summary>
        /// The callback runs only when the envelope reports success, and it receives the
        /// deserialized result plus the response model to fill; a null callback leaves Result
        /// unset. isRefreshToken is passed on to GetHttpClient, and cts, when given, lets the
        /// caller cancel the post.
        /// </summary>
        public static async Task<BllResponseDataModel<TResult>> Wrapper<T, TResult>(Action<T, BllResponseDataModel<TResult>> action, string requestUrl, KeyValuePair<string, string>[] param = null, bool isRefreshToken = false, System.Threading.CancellationTokenSource cts = null)
        {
            var bllResponseData = new BllResponseDataModel<TResult>();
            int retryTime = 0;
            bool success = false;
            // The loop ends on the first parsed reply whether the server reported success or
            // failure, so only HTTP errors and exceptions are retried. With ErrRetryTimes at 3,
            // three failed posts return the last failure's Reason; at 0 or below, no request is
            // sent at all.
            while (!success && retryTime < ConfigurationHelper.ErrRetryTimes)
            {
                try
                {
                    var httpClient = await MiroVan.Services.Http.HttpClientContainer.GetHttpClient(isRefreshToken);

                    HttpContent httpContent = null;

                    // A null or empty param array sends the POST with no body.
                    if (param != null && param.Length > 0)
                    {
                        httpContent = new FormUrlEncodedContent(param);
                    }
                    HttpResponseMessage responseData = null;
                    if (cts != null)
                    {
                        responseData = await httpClient.PostAsync(requestUrl, httpContent, cts.Token);
                    }
                    else
                    {
                        responseData = await httpClient.PostAsync(requestUrl, httpContent);
                    }
                    if (responseData.IsSuccessStatusCode)
                    {
                        var req = await responseData.Content.ReadAsStringAsync();

                        var jsonResult = JObject.Parse(req);

                        // A successful token refresh resends the same request without counting a
                        // retry. If the refresh fails, a fixed message goes out through the
                        // MvvmLight Messenger under the ConfigurationHelper.TokenExceptionHandler
                        // token, and the call returns as failed.
                        if (jsonResult["errorCode"] != null && jsonResult["errorCode"].ToString().Equals("10401"))
                        {
                            var refreshSuccess = await MiroVan.Services.Http.HttpClientContainer.RefreshAccessToken();

                            if (refreshSuccess)
                            {
                                continue;
                            }
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("登录状态过期，或被踢下线，请重新登录", ConfigurationHelper.TokenExceptionHandler);

                            bllResponseData.Reason = "登录状态过期，或被踢下线，请重新登录";
                            bllResponseData.Success = false;
                            return bllResponseData;
                        }
                        // A body without the envelope is treated as a success. For example,
                        // {"now":123} becomes
                        // {"result":{"now":123},"success":"true","reason":...}, and the string
                        // "true" still casts to bool true below.
                        if (jsonResult["success"] == null && jsonResult["result"] == null)
                        {
                            var originalResult = jsonResult;
                            jsonResult = new JObject
                            {
                                ["result"] = originalResult,
                                ["success"] = "true",
                                ["reason"] = "成功"
                            };
                        }
                        bllResponseData.Reason = jsonResult["reason"].ToString();
                        bllResponseData.Success = (bool)jsonResult["success"];
                        // Set before the callback runs, so an exception thrown while converting or
                        // mapping the result is reported as a failure but never retried.
                        success = true;
                        if ((bool)jsonResult["success"])
                        {
                            // ToObject converts the result token to T, and a shape mismatch throws
                            // into the general catch.
                            var data = jsonResult["result"].ToObject<T>();

                            if (action != null)
                            {
                                action(data, bllResponseData);
                            }
                        }

                    }
                    else
                    {
                        // On a non-2xx status only Reason is set; Success keeps its previous
                        // value, and the attempt counts toward the limit.
                        bllResponseData.Reason = "网络异常，请稍后重试！";
                        retryTime++;
                    }
                    httpContent = null;
                }
                catch (OperationCanceledException ex)
                {
                    // A cancelled token means the caller cancelled. Otherwise the exception came
                    // from elsewhere, such as an HttpClient timeout, and is reported as a timeout.
                    // Neither case is retried.
                    if (ex.CancellationToken.IsCancellationRequested)
                    {
                        bllResponseData.Reason = "已取消";
                        bllResponseData.Success = false;

                        break;
                    }
                    else
                    {
                        bllResponseData.Reason = "请求超时，请重试！";
                        bllResponseData.Success = false;
                        break;
                    }
                }
                catch (Exception e)
                {
                    // Any other exception counts as a failed attempt, and Reason keeps the message
                    // of the latest one.
                    bllResponseData.Reason = e.Message;
                    bllResponseData.Success = false;
                    retryTime++;
                }
            }
            return bllResponseData;
        }

        /// <summary>
        /// Uses the same post-and-retry loop, but always with GetHttpClient(false) and no token
        /// check. Any 2xx body is returned as Result text without parsing.
        /// </summary>
        public static async Task<BllResponseDataModel<string>> Wrapper(string requestUrl, KeyValuePair<string, string>[] param, System.Threading.CancellationTokenSource cts = null)
        {
            var bllResponseData = new BllResponseDataModel<string>();
            int retryTime = 0;
            bool success = false;
            while (!success && retryTime < ConfigurationHelper.ErrRetryTimes)
            {
                try
                {
                    var httpClient = await MiroVan.Services.Http.HttpClientContainer.GetHttpClient(false);

                    HttpContent httpContent = null;

                    if (param != null && param.Length > 0)
                    {
                        httpContent = new FormUrlEncodedContent(param);
                    }
                    HttpResponseMessage responseData = null;
                    if (cts != null)
                    {
                        responseData = await httpClient.PostAsync(requestUrl, httpContent, cts.Token);
                    }
                    else
                    {
                        responseData = await httpClient.PostAsync(requestUrl, httpContent);
                    }
                    if (responseData.IsSuccessStatusCode)
                    {
                        var data = await responseData.Content.ReadAsStringAsync();

                        bllResponseData.Success = true;
                        bllResponseData.Reason = "数据拉取成功！";
                        bllResponseData.Result = data;
                        success = true;
                    }
                    else
                    {
                        // Appends the numeric status, so a 503 reply ends its message with "503".
                        bllResponseData.Reason = $"网络异常，请稍后重试！{(int)responseData.StatusCode}";
                        retryTime++;
                    }
                    httpContent = null;
                }
                catch (OperationCanceledException)
                {
                    // Every OperationCanceledException, including a timeout, is reported here as a
                    // cancellation.
                    bllResponseData.Reason = "已取消";
                    bllResponseData.Success = false;

                    break;
                }
                catch (Exception e)
                {
                    bllResponseData.Reason = "应用程序出错:" + e.Message;
                    bllResponseData.Success = false;
                    retryTime++;
                }
            }
            return bllResponseData;
        }
    }
}
