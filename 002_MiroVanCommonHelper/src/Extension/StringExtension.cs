/*
 * Parses the query part of a URL into names and values. Returns null when the string is empty or
 * has no '?'.
 */
using System.Collections.Specialized;

namespace MiroVan.CommonHelper.Extension
{
    public static class StringExtension
    {
        public static NameValueCollection QueryToNameValueCollection(this string value)
        {
            if (string.IsNullOrEmpty(value) || !value.Contains("?"))
                return null;
            int idx = value.IndexOf("?", System.StringComparison.Ordinal);
            string url = value.Substring(idx + 1);

            string[] paramValues = url.Contains("&") ? url.Split('&') : new[] { url };

            NameValueCollection paramCollection = new NameValueCollection(paramValues.Length);

            foreach (var keyValuePair in paramValues)
            {
                // "a?x=1&y=2" yields x=1 and y=2. A pair with no '=' gets an empty value, and
                // nothing is URL-decoded.
                string[] columns = keyValuePair.Split('=');
                paramCollection.Add(columns[0], columns.Length > 1 ? columns[1] : string.Empty);
            }
            return paramCollection;
        }

    }
}
