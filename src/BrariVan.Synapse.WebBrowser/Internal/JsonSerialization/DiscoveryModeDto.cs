/*
 * Flag set for discovery mode; All combines Offline and Online.
 */
using System;

namespace BrariVan.Synapse.WebBrowser.Internal.JsonSerialization
{
    [Flags]
    public enum DiscoveryModeDto
    {
        Offline = 1 << 0,
        Online = 1 << 1,
        All = Offline | Online
    }
}
