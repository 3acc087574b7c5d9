using System;
using System.Collections.Generic;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Fields;

namespace BrariVan.Synapse.Model.Entities
{
    /// <summary>
    /// Message is a flat set of fields which could be represented as a list of 
    /// arguments or an event.
    /// </summary>
    public interface IMessage : IStrongEntity, IEquatable<IMessage>
    {
        /// <summary>
        /// Message field list
        /// </summary>
        IEnumerable<IField> Fields { get; }

        /// <summary>
        /// List of all attributes attached to messae
        /// </summary>
        IEnumerable<IMessageAttribute> Attributes { get; }
    }
}
