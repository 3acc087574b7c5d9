/*
 * Encoding state over a Google.Protobuf CodedOutputStream. Write serializes a JToken as described
 * by an IProtoTypeInfo, and WriteWithLength runs a nested write action on the context.
 */
using System;
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes.ProtoTypeInfo;
using Google.Protobuf;
using Newtonsoft.Json.Linq;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient;

public interface IEncodeContext
{
    CodedOutputStream Stream { get; }
    int Size { get; }
    byte[] ToArray();
    void Write(IProtoTypeInfo type, JToken token);
    void WriteWithLength(System.Action<IEncodeContext> writeAction);
}
