/*
 * Contract for filling a ContainerBuilder and returning the built container.
 */
using Autofac;

namespace MiroVan.Infrastructure.DI
{
    public interface IAutoFacRegister
    { 
        IContainer RegisterAutoFac(ContainerBuilder builder);
    }
}
