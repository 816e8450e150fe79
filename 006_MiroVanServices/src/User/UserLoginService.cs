/*
 * Signs a user in by account and password, refreshes access tokens, and keeps a small XML history
 * of the accounts used. On login the callback turns the accessToken section into an
 * AuthorizationModel with an ExpiresTime, stores it in HttpClientContainer and returns the
 * userBase section. It then starts SaveLoginInfo on a background task. SaveLoginInfo keeps
 * UserInfo entries under SystemConfig with the most recent first. It uses ConvertNodeListToList to
 * spot an existing ID and RemoveOverFlowInfo to cap the count at UserAccountKeepNum.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MiroVan.CommonHelper;
using MiroVan.IServices.User;
using MiroVan.Model;
using MiroVan.Model.UserLogin;
using MiroVan.Services.BllWrapper;
using MiroVan.Services.Http;

namespace MiroVan.Services.User
{
    public class UserLoginService : IUserLoginService
    {
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="userLoginModel"></param>
        /// <param name="cts"></param>
        /// <returns></returns>
        public async Task<BllResponseDataModel<UserLoginSuccessInfo>> LoginByUserAccount(UserLogin userLoginModel,
            CancellationTokenSource cts = null)
        {
            KeyValuePair<string, string>[] requestParams =
            {
                new KeyValuePair<string, string>("account", userLoginModel.UserName),
                new KeyValuePair<string, string>("password", userLoginModel.Password),
                new KeyValuePair<string, string>("loginFrom", "6")
            };

            // The callback deserializes the accessToken and userBase sections separately, so both
            // must be present in the response data.
            BllResponseDataModel<UserLoginSuccessInfo> responseModel = await BllWarpper.Wrapper<JToken, UserLoginSuccessInfo>((responseData, bllResponseModel) =>
                {
                    var authorizationModel =
                        JsonConvert.DeserializeObject<AuthorizationModel>(responseData["accessToken"].ToString());
                    var userSuccessInfo =
                        JsonConvert.DeserializeObject<UserLoginSuccessInfo>(responseData["userBase"].ToString());
                    // ExpiresTime is derived by Utils.GetExprieTime from expires_in converted to
                    // an int.
                    authorizationModel.ExpiresTime =
                        Utils.GetExprieTime(Convert.ToInt32(authorizationModel.expires_in));
                    // The model is assigned to a static member of HttpClientContainer, so any code
                    // reading it from there sees this login's token.
                    HttpClientContainer.AuthorizationModel = authorizationModel;
                    bllResponseModel.Result = userSuccessInfo;
                    // The save is not awaited: login returns without waiting for the file write,
                    // and an exception in SaveLoginInfo does not reach this caller. The cts token
                    // only stops the task if cancellation comes before the task starts.
                    if (cts!=null)
                    {
                        Task.Run(
                                () => { SaveLoginInfo(userLoginModel.UserName, userLoginModel.Password, userLoginModel.IsSavePwd, userSuccessInfo.id, userLoginModel.IsAutoLogin); }, cts.Token);
                    }
                    else
                    {
                        Task.Run(
                                () => { SaveLoginInfo(userLoginModel.UserName, userLoginModel.Password, userLoginModel.IsSavePwd, userSuccessInfo.id, userLoginModel.IsAutoLogin); });
                    }
                }, _userLoginByAccountUrl,
                requestParams, false, cts);


            return responseModel;
        }


      

        /// <summary>
        /// 保存登录的信息
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="userPwd"></param>
        /// <param name="isSavePwd"></param>
        /// <param name="id"></param>
        /// <param name="isAotuLogin"></param>
        private void SaveLoginInfo(string userName, string userPwd, bool isSavePwd, string id, bool isAotuLogin)
        {
            try
            {
                // The password is stored DES-encrypted only when the user chose to save it;
                // otherwise an empty value is written. Encryption errors are printed to the
                // console and rethrown.
                userPwd = isSavePwd ? Utils.DesEncrypt(userPwd, ConfigurationHelper.UserPwdDesEncryptKey) : string.Empty;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
            string path = ConfigurationHelper.UserInfoSavePath;
            XmlDocument doc = new XmlDocument();
            // Nothing is saved without an existing file and a SystemConfig root; this method never
            // creates the file.
            if (!System.IO.File.Exists(path)) return;
            doc.Load(path);
            var rootNode = doc.SelectSingleNode("SystemConfig");
            if (rootNode == null) return;
            var nodeList = doc.SelectNodes("/SystemConfig/UserInfo");
            var idList = ConvertNodeListToList(nodeList);

            // For a new account, the entry is prepended so the newest account comes first. Older
            // entries beyond the limit are then trimmed before the file is saved.
            if (idList != null && !idList.Contains(id))
            {
                XmlElement userInfoElement = doc.CreateElement("UserInfo");
                userInfoElement.SetAttribute("ID", id);
                userInfoElement.SetAttribute("IsAutoLogin", isAotuLogin.ToString());
                XmlElement userName1 = doc.CreateElement("UserName");
                userName1.InnerText = userName;
                XmlElement userPassword1 = doc.CreateElement("UserPassword");
                userPassword1.InnerText = userPwd;
                userInfoElement.AppendChild(userName1);
                userInfoElement.AppendChild(userPassword1);
                rootNode.PrependChild(userInfoElement);
                // nodeList was read before the prepend, so its indices cover only the earlier
                // entries.
                RemoveOverFlowInfo(rootNode, nodeList, ConfigurationHelper.UserAccountKeepNum);
                doc.Save(path);
                return;
            }

            //ID有相同的，就只修改密码和自动登录标记，并移到最前
            if (idList != null && idList.Contains(id))
            {
                // With a single saved entry, that entry must be the matching one, so it is updated
                // in place. The loop below then finds it again, moves it and writes the same
                // values.
                if (idList.Count == 1)
                {
                    var node = nodeList[0]; //不会为空
                    ((XmlElement) node).SetAttribute("IsAutoLogin", isAotuLogin.ToString());
                    var uPwd = node.SelectSingleNode("UserPassword");
                    if (uPwd != null)
                    {
                        uPwd.InnerText = userPwd;
                    }
                }
                // Moves the matching entry to the front and updates IsAutoLogin and the password.
                // The stored UserName is left unchanged, and only the first match is handled.
                foreach (XmlNode node in nodeList)
                {
                    if (node.Attributes != null && node.Attributes["ID"].Value.Equals(id))
                    {
                        XmlNode tmpNode = node;
                        rootNode.RemoveChild(node);
                        ((XmlElement) tmpNode).SetAttribute("IsAutoLogin", isAotuLogin.ToString());
                        var pwdNode = tmpNode.SelectSingleNode("UserPassword");
                        if (pwdNode != null)
                        {
                            pwdNode.InnerText = userPwd;
                        }
                        rootNode.PrependChild(tmpNode);
                        break;
                    }
                }

                doc.Save(path);
            }
        }

        /// <summary>
        /// 将xmlList转成List
        /// </summary>
        /// <param name="nodeList"></param>
        /// <returns></returns>
        private List<string> ConvertNodeListToList(XmlNodeList nodeList)
        {
            // Collects the ID attribute of each UserInfo node that has attributes; an empty node
            // list gives an empty list.
            var list = new List<string>(nodeList.Count);
            if (nodeList.Count > 0)
            {
                foreach (XmlNode node in nodeList)
                {
                    if (node.Attributes!=null)
                    {
                        list.Add(node.Attributes["ID"].Value);
                    }
                    
                }
            }

            return list;
        }




        /// <summary>
        /// 移除超出限制的用户
        /// </summary>
        /// <param name="rootNode">根节点</param>
        /// <param name="nodeList">xml节点列表</param>
        /// <param name="limitCount">限制数量</param>
        private void RemoveOverFlowInfo(XmlNode rootNode, XmlNodeList nodeList, int limitCount)
        {
            // Nothing is removed while there are fewer earlier entries than limitCount.
            if (nodeList == null || nodeList.Count <= 0 || nodeList.Count < limitCount) return;
            // Removes from the end back to index limitCount - 1, leaving room for the newly
            // prepended entry. With limit 3 and 3 earlier entries, only index 2 goes; with 4
            // earlier entries, indices 3 and 2 go. Either way 3 entries remain.
            for (int i = nodeList.Count - 1; i >= limitCount - 1; i--)
            {
                rootNode.RemoveChild(nodeList[i]);
            }
        }


        /// <summary>
        ///  刷新Token
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="refreshToken"></param>
        /// <param name="grantType"></param>
        /// <param name="clientSecret"></param>
        /// <returns></returns>
        public async Task<BllResponseDataModel<AuthorizationModel>> RefreshAccessToken(string clientId,
            string refreshToken,
            string grantType = "refresh_token", string clientSecret = "app_client")
        {
            // Sends an OAuth2 refresh request built from the client credentials, the grant type
            // and the refresh token. The grant type and client secret have default values.
            KeyValuePair<string, string>[] requestParams = new[]
            {
                new KeyValuePair<string, string>("client_id", clientId),
                new KeyValuePair<string, string>("client_secret", clientSecret),
                new KeyValuePair<string, string>("grant_type", grantType),
                new KeyValuePair<string, string>("refresh_token", refreshToken)
            };

            // The response deserializes straight into AuthorizationModel and is returned as is.
            // Unlike the login callback, this one neither computes ExpiresTime nor stores the
            // model in HttpClientContainer.
            var responseModel = await BllWarpper.Wrapper<AuthorizationModel, AuthorizationModel>(
                (authorizationModel, responseModel1) => { responseModel1.Result = authorizationModel; },
                _refreshAccessTokenApiUrl, requestParams, true);
            return responseModel;
        }


        private readonly string _userLoginByAccountUrl = "/api/v1.0/account/login";
        private readonly string _refreshAccessTokenApiUrl = "/oauth/token";
    }
}
