/*
 * Builds the Autofac container by registering every Module subclass found in
 * MiroVan.Infrastructure.dll in the application base directory, then the RegisterPersonalDi
 * entries, then building.
 */
using Autofac;
using System;
using System.Reflection;

namespace MiroVan.Infrastructure.DI
{
    public class AutoFacInit : IAutoFacRegister
    {
        public IContainer RegisterAutoFac(ContainerBuilder builder)
        {
            string module = AppDomain.CurrentDomain.BaseDirectory + "MiroVan.Infrastructure.dll";
            builder.RegisterAssemblyModules(Assembly.LoadFile(module));

            RegisterPersonalDi.Register(builder);

            return builder.Build();
        }
    }
}
