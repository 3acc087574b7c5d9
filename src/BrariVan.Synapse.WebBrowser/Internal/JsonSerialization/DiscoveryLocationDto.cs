/*
 * Flag set for where discovery looks; All combines Local and Remote.
 */
using System;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    [Flags]
    internal enum DiscoveryLocationDto
    {
        None = 0,
        Local = 1 << 0,
        Remote = 1 << 1,
        All = Local | Remote
    }
}
