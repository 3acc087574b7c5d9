/*
 * Flags for where discovery searches; All is Local | Remote, which is 3.
 */
using System;

namespace BrariVan.Synapse.Messaging.Server.Model.Discovery
{
    [Flags]
    public enum DiscoveryLocation
    {
        None = 0,
        Local = 1,
        Remote = 2,
        All = Local | Remote
    }
}
