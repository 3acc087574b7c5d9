/*
 * Maps a .NET type to the message reference used in action metadata.
 */
using System;

namespace BrariVan.Synapse.Client.Internal
{
    internal interface IMessageTypeMapper
    {
        MessageReference Map(Type messageType);
    }
}
