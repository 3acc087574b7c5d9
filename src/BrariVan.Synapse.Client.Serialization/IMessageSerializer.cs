/*
 * Defines the contract for writing an object of a stated type to a stream and reading one back.
 */
using System.IO;

namespace BrariVan.Synapse.Client.Serialization {

    public interface IMessageSerializer {

        void Serialize(System.Type type, object o, Stream stream);
        object Deserialize(System.Type type, Stream stream);

    }

}
