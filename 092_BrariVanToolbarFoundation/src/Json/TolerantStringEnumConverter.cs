using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Toolbar.Foundation.Json
{
    /// <summary>
    /// Reads an enum from its text like StringEnumConverter, but text it does not know becomes the
    /// given fallback value instead of failing the document.
    /// </summary>
    public class TolerantStringEnumConverter<T> : StringEnumConverter where T : struct
    {
        private readonly T _fallback;

        public TolerantStringEnumConverter(T fallback)
        {
            _fallback = fallback;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (JsonSerializationException)
            {
                return _fallback;
            }
        }
    }
}
