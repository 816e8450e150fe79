/*
 * Autofac module binding ILiveService to AgroaServices, created once and shared by every resolve
 * of the container.
 */
using Autofac;
using MiroVan.IServices.Live;
using MiroVan.Services.Live;

namespace MiroVan.Infrastructure.DI.DIRegister
{
    public class LiveModulel : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<AgroaServices>().As<ILiveService>().SingleInstance();
        }
    }
}
