/*
 * Autofac module registering UserLoginService as IUserLoginService, with one instance reused for
 * every resolve from the container.
 */
using Autofac;
using MiroVan.IServices.User;
using MiroVan.Services.User;

namespace MiroVan.Infrastructure.DI.DIRegister
{
    public class UserLoginModule:Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<UserLoginService>().As<IUserLoginService>().SingleInstance();
        }
    }
}
