/*
 * Holds the result of an instant-messaging login in one settable property, which the constructor
 * fills with an empty LoginResult so it starts out non-null.
 */
using MiroVan.IServices.Base;
using MiroVan.IServices.User;
using MiroVan.Model;
using MiroVan.Model.Base;
using MiroVan.Model.IM;
using MiroVan.Services.User;
using MiroVan.CommonHelper;
using MiroVan.Services.Base;
using MiroVan.CommonHelper.ExceptionHandler;
using System.Windows;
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
