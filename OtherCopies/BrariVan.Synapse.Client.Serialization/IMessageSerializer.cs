/*
 * Contract for writing an object of a given type to a stream and reading one back.
 */
using System;
using System.IO;

namespace BrariVan.Synapse.Client.Serialization
{
    internal interface IMessageSerializer
    {
        void Serialize(Type type, object o, Stream stream);
        object Deserialize(Type type, Stream stream);
    }
}
