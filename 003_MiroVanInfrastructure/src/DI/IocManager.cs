/*
 * Holds the process-wide IResolver in Singleton<IResolver> and creates a Resolver from the static
 * AutofacRegister on first access to Current. Creating it does not build the container, so the
 * caller must still call Initialize on the returned resolver, as ApplicationStart does.
 */
using System;
using System.Runtime.CompilerServices;

namespace MiroVan.Infrastructure.DI
{
    public class IocManager
    {
        public static IAutoFacRegister AutofacRegister;

        /// <summary>
        /// Synchronized locks on the IocManager type, so concurrent first calls create one
        /// Resolver, and forceRecreate discards the existing one.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static IResolver Initialize(bool forceRecreate)
        {
            if (AutofacRegister == null)
            {
                throw new NotImplementedException("请先设置 AutofacRegister 属性");
            }

            if (Singleton<IResolver>.Instance == null || forceRecreate)
            {
                Singleton<IResolver>.Instance = new Resolver { AutofacRegister = AutofacRegister };
            }
            return Singleton<IResolver>.Instance;
        }

        public static void Replace(IResolver engine)
        {
            Singleton<IResolver>.Instance = engine;
        }

        public static IResolver Current
        {
            get
            {
                if (Singleton<IResolver>.Instance == null)
                {
                    Initialize(false);
                }

                return Singleton<IResolver>.Instance;
            }
        }
    }
}
