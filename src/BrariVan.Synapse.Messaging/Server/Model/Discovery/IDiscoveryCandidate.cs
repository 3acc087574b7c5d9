/*
 * Describes one discovery match: the broker and machine, the application and action, its input and
 * output messages, whether it streams, its timeout, its instance numbers, and whether it has any
 * online instances.
 */
using System;
using System.Collections.Generic;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Discovery
{

    internal interface IDiscoveryCandidate
    {
        IBrokerReference Broker { get; }
        string MachineName { get; }
        IApplicationReference Application { get; }
        IActionReference Action { get; }
        IMessageReference InputMessage { get; }
        IMessageReference OutputMessage { get; }
        bool IsStream { get; }
        TimeSpan ActionTimeout { get; }
        IEnumerable<int> Instances { get; }
        bool HasOnlineInstances { get; }
    }
}
