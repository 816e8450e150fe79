/*
 * Keeps one object per type in a static dictionary shared by every Singleton<T>; Instance reads
 * null when no entry exists, and its setter adds or overwrites the entry for T.
 */
using System;
using System.Collections.Generic;

namespace MiroVan.Infrastructure.DI
{
    public class Singleton
    {
        private static readonly IDictionary<Type, object> allSingletons;

        static Singleton()
        {
            allSingletons = new Dictionary<Type, object>();
        }

        public static IDictionary<Type, object> AllSingletons
        {
            get { return allSingletons; }
        }
    }

    public class Singleton<T> : Singleton where T : class
    {
        public static T Instance
        {
            get { return AllSingletons.ContainsKey(typeof(T)) ? AllSingletons[typeof(T)] as T : null; }
            set { AllSingletons[typeof(T)] = value; }
        }
    }
}
