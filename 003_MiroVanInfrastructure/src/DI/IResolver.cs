/*
 * Contract for a resolver: set AutofacRegister, call Initialize to build the container, then
 * resolve; an empty key selects unkeyed registrations.
 */
using System;

namespace MiroVan.Infrastructure.DI
{
    public interface IResolver
    {
        IAutoFacRegister AutofacRegister { get; set; }

        void Initialize();

        T Resolve<T>(string key = "") where T : class;

        object Resolve(Type type);

        T ResolveOptional<T>(string key = "") where T : class;

        object ResolveOptional(Type type);

        T[] ResolveAll<T>(string key = "");

        ContainerManager Container { get; }
    }
}
