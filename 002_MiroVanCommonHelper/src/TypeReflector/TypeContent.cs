/*
 * Keeps one process-wide cache that maps each Type to a TypePropertyContent, shared by all
 * instances through a static dictionary. Constructing a TypeContent registers its type once. The
 * lookup methods then delegate to the cached entry, and they return null for any type that no
 * constructor has registered yet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using MiroVan.Model;

namespace MiroVan.CommonHelper.TypeReflector
{
    public class TypeContent
    {
        /// <summary>
        /// Being static, this dictionary holds the entries for the whole process, so a type
        /// registered by any instance can be looked up through every other instance.
        /// </summary>
        private static readonly Dictionary<Type, TypePropertyContent> _types = new Dictionary<Type, TypePropertyContent>();

        public TypeContent(Type type)
        {
            // Only the add is done under the lock, and the ContainsKey check stops a type that was
            // already registered from being added twice.
            lock (_types)
            {
                if (!_types.ContainsKey(type))
                    _types.Add(type, new TypePropertyContent(type));
            }
        }

        public PropertyInfo GetPropertyInfo(Type type, string propertyName)
        {
            // Lookups read the dictionary without taking the lock and return null for unregistered
            // types instead of throwing.
            if (!_types.ContainsKey(type))
            {
                return null;
            }

            return _types[type].GetPropertyInfo(propertyName);
        }

        public PropertyInfo[] GetPropertyInfos(Type type)
        {
            if (!_types.ContainsKey(type))
            {
                return null;
            }

            return _types[type].GetPropertyInfos();
        }

        /// <summary>
        /// 获取某个类型的某个属性的所有验证特性
        /// </summary>
        /// <param name="type"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public ValidationAttribute[] GetValidationAttributes(Type type, string propertyName)
        {
            if (!_types.ContainsKey(type))
            {
                return null;
            }

            return _types[type].GetValidationAttributes(propertyName);
        }
    }
}
