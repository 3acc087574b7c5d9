/*
 * Maps a type to its action information, its reference and timeout.
 */
using System;

namespace BrariVan.Synapse.Client.Internal
{
    internal interface IActionTypeMapper
    {
        ActionInfo Map(Type actionType);
    }
}
