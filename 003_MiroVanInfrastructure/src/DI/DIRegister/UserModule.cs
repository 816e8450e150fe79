/*
 * Autofac module binding IUserService to UserService as a single shared instance per container.
 */
using Autofac;
using MiroVan.IServices.User;
using MiroVan.Services.User;

namespace MiroVan.Infrastructure.DI.DIRegister
{
    public class UserModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<UserService>().As<IUserService>().SingleInstance();
        }
    }
}
