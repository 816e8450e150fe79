/*
 * Default IResolver: Initialize makes a fresh ContainerBuilder, hands it to AutofacRegister and
 * wraps the built container in a ContainerManager, and every resolve method forwards through that
 * manager. Container stays null until Initialize runs, and calling Initialize again replaces it
 * with a newly built container.
 */
using Autofac;
using System;

namespace MiroVan.Infrastructure.DI
{
    public class Resolver : IResolver
    {
        private ContainerManager _container;
        public ContainerManager Container
        {
            get
            {
                return _container;
            }
        }

        public IAutoFacRegister AutofacRegister { get; set; }

        protected virtual void RegisterDependency()
        {
            var builder = new ContainerBuilder();
            // Registers this object itself, so services that take IResolver receive the same
            // resolver that built them.
            builder.RegisterInstance(this).As<IResolver>().SingleInstance();
            var con = AutofacRegister.RegisterAutoFac(builder);
            _container = new ContainerManager(con);
        }

        public void Initialize()
        {
            RegisterDependency();
        }

        public T Resolve<T>(string key = "") where T : class
        {
            return Container.Resove<T>(key);
        }

        public object Resolve(Type type)
        {
            return Container.Resolve(type);
        }

        public T ResolveOptional<T>(string key = "") where T : class
        {
            return Container.ResolveOptional<T>(key);
        }

        public object ResolveOptional(Type type)
        {
            return Container.ResolveOptional(type);
        }

        public T[] ResolveAll<T>(string key = "")
        { 
            return Container.ResolveAll<T>(key);
        }
    }
}
