using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrariVan.Toolbar.Foundation.Json
{
    /// <summary>
    /// Reads and writes an enum as its (EnumMember) text; text or a number that names no member is read
    /// as the fallback value given in the JsonConverter attribute instead of failing the document.
    /// </summary>
    public class TolerantStringEnumConverter<T> : StringEnumConverter where T : struct, Enum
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
                var value = base.ReadJson(reader, objectType, existingValue, serializer);
                return value != null && Enum.IsDefined(typeof(T), value) ? value : _fallback;
            }
            catch (JsonSerializationException)
            {
                return _fallback;
            }
        }
    }
}
