/*
 * Passes values between screens by storing them under string keys in
 * Application.Current.Properties. That store is shared by the whole application and lasts for its
 * lifetime, and a later write to a key replaces the earlier value.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace MiroVan.ViewModel.ViewModelHelper
{
    public class ParameterTransmissionHelper
    {
        /// <summary>
        /// 传参数——key存在则覆盖，不存在就添加
        /// </summary>
        /// <typeparam name="T">值类型</typeparam>
        /// <param name="key">参数Key</param>
        /// <param name="value">参数值</param>
        public static void PassParameter<T>(string key, T value)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }
            Application.Current.Properties[key] = value;
        }

        /// <summary>
        /// 传参数——key存在则覆盖，不存在就添加
        /// </summary>
        /// <typeparam name="T">值类型</typeparam>
        /// <param name="paraDic">参数字典</param>
        public static void PassParameter<T>(Dictionary<string, T> paraDic)
        {
            if (paraDic==null||paraDic.Count<0)
            {
                throw new ArgumentNullException("paraDic");
            }
            // Entries go one by one through the single-key overload. An empty key therefore throws
            // partway through, and the entries already written stay stored.
            foreach (var i in paraDic)
            {
                PassParameter(i.Key,i.Value);
            }
        }

        /// <summary>
        /// 获取参数
        /// </summary>
        /// <typeparam name="T">值类型</typeparam>
        /// <param name="key">参数</param>
        /// <returns>参数值</returns>
        public static T GetParameter<T>(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }
            // Contains tells a missing key apart from a key stored with a null value, and the
            // null-valued key passes this check.
            if (!Application.Current.Properties.Contains(key))
            {
                throw new ArgumentException("不存在该key值！");
            }
            // The cast unboxes or converts the stored object, so asking for a different type than
            // was stored throws InvalidCastException.
            return (T) Application.Current.Properties[key];
        }

        public static bool IsExists(string key)
        {
            if (Application.Current.Properties.Contains(key))
            {
                return true;
            }
            return false;
        }
    }
}
