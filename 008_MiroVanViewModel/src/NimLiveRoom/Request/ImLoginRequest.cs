/*
 * Bundles a user id and IM token with a LoginResultDelegate from NIM.ClientAPI and two Action
 * callbacks for an IM login.
 */
using static NIM.ClientAPI;
using System;

namespace MiroVan.ViewModel.NimLiveRoom.Request
{
    public class ImLoginRequest
    {
        public string UserId { get; set; }
        public string ImToken { get; set; }
        public LoginResultDelegate LoginCallBack { get; set; }
        public Action ConnectionInterreputCallBack { get; set; }
        public Action ReloginSuccessCallback { get; set; }
    }
}
