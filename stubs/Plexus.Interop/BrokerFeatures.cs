// Stand-in for the Plexus library: BrokerFeatures, the switches the broker is started with.
using System;

namespace Plexus
{
    [Flags]
    public enum BrokerFeatures
    {
        None = 0,
        /// <summary>The broker accepts only app instance ids it was told of.</summary>
        IdValidation = 1,
        /// <summary>The broker also listens on secure web sockets.</summary>
        Wss = 2,
    }
}
