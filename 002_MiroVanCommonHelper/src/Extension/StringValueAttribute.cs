/*
 * Carries one string for an enum field; the value is fixed by the constructor and exposed through
 * a get-only property.
 */
using System;

namespace MiroVan.CommonHelper.Extension
{
    /// <summary>
    /// 枚举成员的字符串值, 由 EnumExtension.GetDescription 读取
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
