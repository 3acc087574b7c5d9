using System;
using DB.ProtoBuf.Common;
using Guid = System.Guid;

namespace BrariVan.Synapse.Messaging.Server.Protocol.V1
{
    /// <summary>
    /// Thin static wrappers that convert between the protobuf Guid type and System.Guid by
    /// delegating to their Convert extensions.
    /// </summary>
    internal static class Converter
    {
        public static Guid Convert(DB.ProtoBuf.Common.Guid protoId)
        {
            return protoId.Convert();
        }

        public static DB.ProtoBuf.Common.Guid Convert(Guid id)
        {
            return id.Convert();
        }
    }
}
