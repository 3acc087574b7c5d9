using System;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.Json
{
    /// <summary>
    /// Reads and writes a DateTimeOffset (or a nullable one) as Unix epoch milliseconds.
    /// </summary>
    public class UnixMillisecondsDateTimeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTimeOffset) || objectType == typeof(DateTimeOffset?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return objectType == typeof(DateTimeOffset) ? (object)default(DateTimeOffset) : null;
            }
            long milliseconds = Convert.ToInt64(reader.Value);
            return DateTimeOffset.FromUnixTimeMilliseconds(milliseconds);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteValue(((DateTimeOffset)value).ToUnixTimeMilliseconds());
        }
    }
}
