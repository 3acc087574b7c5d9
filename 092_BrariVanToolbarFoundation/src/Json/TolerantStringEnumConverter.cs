using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Toolbar.Foundation.Json
{
    /// <summary>
    /// Reads and writes an enum as its text, like StringEnumConverter; text that names no member
    /// is read as the given default value instead of failing the document.
    /// </summary>
    public class TolerantStringEnumConverter<T> : StringEnumConverter where T : struct
    {
        private readonly T _defaultValue;

        public TolerantStringEnumConverter(T defaultValue)
        {
            _defaultValue = defaultValue;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (JsonSerializationException)
            {
                return _defaultValue;
            }
        }
    }
}
