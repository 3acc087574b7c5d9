/*
 * Contract for reading and writing instances of a reference type T through streams or file paths.
 */
using System.IO;

namespace BrariVan.Synapse.Model.Xml.Serialization
{
    public interface IGenericSerializer<T>
        where T : class
    {
        T Deserialize(Stream stream);

        void Serialize(T instance, Stream stream);

        T Deserialize(string path);

        void Serialize(T instance, string path);
    }
}
