/*
 * Holds state machine context for starting an application: a settable timeout, the target instance
 * reference, and the connection to that target once it is set.
 */
using System;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.State
{

    internal interface IApplicationStartContext : IMachineContext
    {
        TimeSpan Timeout { get; set; }
        IApplicationInstanceReference TargetReference { get; set; }
        IApplicationConnection Target { get; set; }
    }


}
