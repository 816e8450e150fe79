/*
 * Newtonsoft.Json converter between Unix millisecond timestamps and DateTime or DateTime?: reads
 * into local time, writes milliseconds since the UTC epoch.
 */
using System;
using Newtonsoft.Json;

namespace MiroVan.ServiceModel
{
    /// <summary>
    /// 服务端的Unix时间戳(毫秒)与本地时间 DateTime / DateTime? 之间的转换
    /// </summary>
    public class UnixTimeSpanToDateTimeConvert : JsonConverter
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null token or empty string yields null for DateTime? and DateTime.MinValue for a
            // plain DateTime.
            if (reader.TokenType == JsonToken.Null || (reader.TokenType == JsonToken.String && string.IsNullOrEmpty((string)reader.Value)))
            {
                return objectType == typeof(DateTime?) ? (object)null : DateTime.MinValue;
            }
            if (reader.TokenType == JsonToken.Date)
            {
                return reader.Value;
            }
            return UnixEpoch.AddMilliseconds(Convert.ToDouble(reader.Value)).ToLocalTime();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            // The value is taken to UTC first; the cast to long truncates fractional milliseconds.
            writer.WriteValue((long)(((DateTime)value).ToUniversalTime() - UnixEpoch).TotalMilliseconds);
        }
    }
}
