/*
 * Newtonsoft.Json converters that store a value as a JSON string holding that value's own JSON, so
 * the outer document contains e.g. "{\"a\":\"b\"}" rather than a nested object. Subclasses fix the
 * value type. Where an interface type cannot be read as it stands, a subclass overrides FromString
 * to read a concrete type and convert it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage.Serialization
{
    /// <summary>
    /// Stores a value as one JSON string holding its own JSON text, and reads it back from that
    /// string.
    /// </summary>
    public abstract class AsStringConverter<T> : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Also matches subtypes of T, e.g. a Dictionary for IDictionary.
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Uses JsonConvert defaults, not the serializer passed in, so that serializer's
            // settings and converters do not apply to the inner text.
            writer.WriteValue(JsonConvert.SerializeObject(value));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var text = reader.Value as string;
            // A token whose value is not a string, such as JSON null, gives default(T).
            return text == null ? default(T) : FromString(text);
        }

        protected virtual T FromString(string text)
        {
            return JsonConvert.DeserializeObject<T>(text);
        }
    }

    public class WindowDtoAsStringConverter : AsStringConverter<WindowDto>
    {
    }

    public class MapAsStringConverter<TKey, TValue> : AsStringConverter<IDictionary<TKey, TValue>>
    {
        protected override IDictionary<TKey, TValue> FromString(string text)
        {
            // Reads into a concrete Dictionary, which is returned as the interface.
            return JsonConvert.DeserializeObject<Dictionary<TKey, TValue>>(text);
        }
    }

    public class StringToStringMapAsStringConverter : MapAsStringConverter<string, string>
    {
    }

    public class StringToImmutableStringsSetMapAsStringConverter : AsStringConverter<IDictionary<string, IImmutableSet<string>>>
    {
        protected override IDictionary<string, IImmutableSet<string>> FromString(string text)
        {
            // Reads each set as a string array. A null array becomes an empty set and duplicates
            // collapse into one entry. Inner text of null yields null through the ?. operator.
            return JsonConvert.DeserializeObject<Dictionary<string, string[]>>(text)?
                .ToDictionary(pair => pair.Key, pair => (IImmutableSet<string>)(pair.Value ?? new string[0]).ToImmutableHashSet());
        }
    }
}
