/*
 * Reflects a type once in the constructor and caches its public properties that carry
 * ValidationAttribute instances, keyed by property name. Later lookups then read dictionaries
 * instead of reflecting again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace MiroVan.Model
{
    /// <summary>
    /// 存储类型信息及其属性信息, 方便验证类型, 无需反复反射
    /// </summary>
    public class TypePropertyContent
    {
        private readonly Type _type;
        private readonly Dictionary<string, PropertyInfo> _propertyInfos = new Dictionary<string, PropertyInfo>();
        private readonly Dictionary<string, ValidationAttribute[]> _validators = new Dictionary<string, ValidationAttribute[]>();

        public TypePropertyContent(Type type)
        {
            _type = type;
            LoadData();
        }

        private void LoadData()
        {
            foreach (var propertyInfo in _type.GetProperties())
            {
                // Inherited attributes count too. A property with none is left out of both
                // dictionaries, so the getters below return null for it, just as for an unknown
                // name.
                var list = propertyInfo.GetCustomAttributes(typeof(ValidationAttribute), true);
                if (list.Length > 0)
                {
                    // Two public properties with the same name, such as one hiding a base
                    // property, make Add throw, and the constructor fails.
                    _validators.Add(propertyInfo.Name, (ValidationAttribute[])list);
                    _propertyInfos.Add(propertyInfo.Name, propertyInfo);
                }
            }
        }

        /// <summary>
        /// 获取属性信息
        /// </summary>
        /// <param name="propertyName">属性名</param>
        /// <returns></returns>
        public PropertyInfo GetPropertyInfo(string propertyName)
        {
            // Keys use the default ordinal comparison, so names must match case exactly; a null
            // name makes ContainsKey throw.
            if (!_propertyInfos.ContainsKey(propertyName))
            {
                return null;
            }
            return _propertyInfos[propertyName];
        }

        /// <summary>
        /// 获取属性信息数组
        /// </summary>
        /// <returns></returns>
        public PropertyInfo[] GetPropertyInfos()
        {
            return _propertyInfos.Values.ToArray();
        }

        /// <summary>
        /// 获取验证特性数组
        /// </summary>
        /// <param name="propertyName">属性名</param>
        /// <returns></returns>
        public ValidationAttribute[] GetValidationAttributes(string propertyName)
        {
            if (!_validators.ContainsKey(propertyName))
            {
                return null;
            }
            return _validators[propertyName];
        }
    }
}
