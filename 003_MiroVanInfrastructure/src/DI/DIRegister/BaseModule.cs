/*
 * Autofac module mapping IBaseService to BaseService as one instance shared for the container's
 * lifetime.
 */
using Autofac;
using MiroVan.IServices.Base;
using MiroVan.Services.Base;

namespace MiroVan.Infrastructure.DI.DIRegister
{
    public class BaseModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<BaseService>().As<IBaseService>().SingleInstance();
        }
    }
}
