/*
 * Wraps one built Autofac container and sends each resolve call to its keyed or unkeyed form,
 * where a null or empty key means unkeyed. The Resolve methods throw when nothing matching is
 * registered, while the ResolveOptional methods return null instead.
 */
using Autofac;
using System;
using System.Linq;

namespace MiroVan.Infrastructure.DI
{
    public class ContainerManager
    {
        private IContainer _container;

        public ContainerManager(IContainer contariner)
        {
            _container = contariner;
        }

        public virtual IContainer Contariner
        {
            get { return _container; }
        }

        public virtual T Resove<T>(string key = "") where T : class
        {
            if (string.IsNullOrEmpty(key))
            {
                return Contariner.Resolve<T>();
            }
            return Contariner.ResolveKeyed<T>(key);
        }

        public virtual object Resolve(Type type)
        {
            return Contariner.Resolve(type);
        }

        public virtual T ResolveOptional<T>(string key) where T : class
        {
            if (string.IsNullOrEmpty(key))
            {
                return Contariner.ResolveOptional<T>();
            }
            return Contariner.ResolveOptionalKeyed<T>(key);
        }

        public virtual object ResolveOptional(Type type)
        {
            return Contariner.ResolveOptional(type);
        }

        /// <summary>
        /// Resolving IEnumerable&lt;T&gt; uses Autofac's implicit collection support, so this
        /// yields every registration of T, or an empty array when there is none; for example,
        /// ICourseService gives one element, from CourseModule.
        /// </summary>
        public virtual T[] ResolveAll<T>(string key = "")
        {
            if (string.IsNullOrEmpty(key))
            {
                return Contariner.Resolve<System.Collections.Generic.IEnumerable<T>>().ToArray();
            }
            return Contariner.ResolveKeyed<System.Collections.Generic.IEnumerable<T>>(key).ToArray();
        }
    }
}
