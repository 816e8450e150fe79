/*
 * Turns a NameValueCollection into a typed dictionary, converting each key and its value from text
 * with the component-model type converters for the requested key and value types.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace MiroVan.Services.Http
{
    public static class ExtensionMethod
    {
        public static Dictionary<TKey, TValue> ToDictionary<TKey,TValue>(this NameValueCollection col)
        {
            Dictionary<TKey, TValue> dict = new Dictionary<TKey, TValue>();

            TypeConverter tc = TypeDescriptor.GetConverter(typeof(TKey));
            TypeConverter tc2 = TypeDescriptor.GetConverter(typeof(TValue));
            foreach (string key in col)
            {
                var key2 = (TKey)tc.ConvertFromString(key);
                // Each distinct key gives one entry; col[key] returns all of that key's values
                // joined by commas.
                var value = (TValue)tc2.ConvertFromString(col[key]);
                dict.Add(key2, value);
            }

            return dict;
        }
    }
}
