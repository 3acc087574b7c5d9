using System;
using System.Collections.Generic;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Model.Entities
{
    /// <summary>
    /// Action declaration. It's an RPC method with input and output messages.
    /// </summary>
    public interface IAction : IStrongEntity, IEquatable<IAction>
    {
        /// <summary>
        /// Action input message is a message which is shared between requestor and service.
        /// </summary>
        IMessageReference InputMessage { get; }
        /// <summary>
        /// Action output message is a message which is shared between requestor and service.
        /// </summary>
        IMessageReference OutputMessage { get; }

        /// <summary>
        /// List of all attributes attached to action
        /// </summary>
        IEnumerable<IActionAttribute> Attributes { get; }
    }
}
