using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.Serialization
{
    /// <summary>
    /// Provides way to serialize and deserialize objects in asynchronious way
    /// </summary>
    public interface IJsonSerializer
    {
        /// <summary>
        /// The Formatting value comes from Newtonsoft.Json; None gives compact output.
        /// </summary>
        string Serialize(object data, Formatting formatting = Formatting.None);
        Task<string> SerializeAsync(object data);
        T Deserialize<T>(string data);
        Task<T> DeserializeAsync<T>(string data);
        /// <summary>
        /// Reads JSON directly from a stream without first loading it as a string.
        /// </summary>
        Task<T> DeserializeAsync<T>(Stream stream);
    }
}
