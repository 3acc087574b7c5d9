using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.Serialization
{
    /// <summary>
    /// Serializes objected to json.
    /// </summary>
    public class JsonSerializer : IJsonSerializer
    {
        /// <summary>
        /// Serializes provided value.
        /// </summary>
        /// <param name="data">Value.</param>
        /// <param name="formatting">Formatting option.</param>
        /// <returns>Serialized string.</returns>
        public string Serialize(object data, Formatting formatting = Formatting.None)
        {
            // Default Newtonsoft settings are used; no custom converters or settings are applied.
            return JsonConvert.SerializeObject(data, formatting);
        }

        /// <summary>
        /// Asynchronously serializes provided value.
        /// </summary>
        /// <param name="data">Value.</param>
        /// <returns>Task that represents asynchronously serializing.</returns>
        public Task<string> SerializeAsync(object data)
        {
            return TaskHelper.RunOnThreadPool(() => JsonConvert.SerializeObject(data, Formatting.None));
        }

        /// <summary>
        /// Deserializes provided string serialization.
        /// </summary>
        /// <typeparam name="T">Type of deserialized object.</typeparam>
        /// <param name="data">Serialized string.</param>
        /// <returns>Deserialized object.</returns>
        public T Deserialize<T>(string data)
        {
            return JsonConvert.DeserializeObject<T>(data);
        }
        
        /// <summary>
        /// Asynchronously deserializes provided string serialization.
        /// </summary>
        /// <typeparam name="T">Type of deserialized object.</typeparam>
        /// <param name="data">Serialized string.</param>
        /// <returns>Task that represents asynchronously serializing.</returns>
        public Task<T> DeserializeAsync<T>(string data)
        {
            // Runs on the thread pool so callers on the UI thread are not blocked by parsing.
            return TaskHelper.RunOnThreadPool(() => Deserialize<T>(data));
        }

        public Task<T> DeserializeAsync<T>(Stream stream)
        {
            return TaskHelper.RunOnThreadPool(() =>
            {
                // The reader is disposed at the end, which also closes the stream passed in, so
                // callers must not use it afterwards.
                using (var streamReader = new StreamReader(stream))
                using (var jsonTextReader = new JsonTextReader(streamReader))
                {
                    // A fresh serializer with default settings, matching the string-based
                    // Deserialize.
                    var serializer = new Newtonsoft.Json.JsonSerializer();

                    return serializer.Deserialize<T>(jsonTextReader);
                }
            });
        }
    }
}
