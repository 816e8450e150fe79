/*
 * Returns the StringValueAttribute text of an enum value, or its name when the member has none.
 */
using System;
using System.Reflection;

namespace MiroVan.CommonHelper.Extension
{
    public static class EnumExtension
    {
        public static string GetDescription<T>(this T enmumerationValue)
         where T : struct
        {
            Type enumerationType = typeof(T);
            if (!enumerationType.IsEnum)
            {
                throw new ArgumentException("EnumerationValue");
            }
            // A value with no single named member, such as an undefined number, finds no member
            // and falls back to ToString(). ZoomType.Lfit instead yields "lfit".
            MemberInfo[] memberInfos = enumerationType.GetMember(enmumerationValue.ToString());
            if ((memberInfos != null && memberInfos.Length > 0))
            {
                object[] attrs = memberInfos[0].GetCustomAttributes(typeof(StringValueAttribute), false);

                if ((attrs != null && attrs.Length > 0))
                {
                    return ((StringValueAttribute)attrs[0]).Value;
                }
            }

            return enmumerationValue.ToString();
        }
    }

}
