using MiroVan.IServices.Base;
using MiroVan.IServices.IM;
using MiroVan.IServices.Organization;
using MiroVan.IServices.User;
using MiroVan.Model;
using MiroVan.Model.Base;
using MiroVan.Model.Custom;
using MiroVan.Model.IM;
using MiroVan.Model.IM.Event;
using MiroVan.Model.Organization;
using MiroVan.Services.IM;
using MiroVan.Services.Organization;
using MiroVan.Services.User;
using MiroVan.CommonHelper;
using MiroVan.Services.Base;
using MiroVan.CommonHelper.ExceptionHandler;
using System.Windows;
using MiroVan.CommonHelper.ChatBoxExpression;
using MiroVan.CommonHelper.Images;
using MiroVan.ViewModel.ViewModelHelper;
using MiroVan.Infrastructure.DI;

namespace MiroVan.ViewModel.IM
{
    public class ImLoginViewModel
    {
        /// <summary>
        /// 网易云Im登录后返回实体类
        /// </summary>
        public LoginResult LoginResult { get; set; }

        public ImLoginViewModel()
        {
            LoginResult = new LoginResult();
        }

    }
}
