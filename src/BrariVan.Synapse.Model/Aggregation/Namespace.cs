using System.Collections.Generic;
using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Entities;

namespace BrariVan.Synapse.Model.Aggregation
{
    /// <summary>
    ///     Defines a namespace for actions and messages.  A namespace is
    ///     similar to .NET namespaces in they prevent name collisions
    ///     between items with the same names.
    /// </summary>
    public sealed class Namespace : INamespace
    {
        /// <summary>
        ///     Constructs a <see cref="INamespace"/> instance with the supplied values.
        /// </summary>
        /// <param name="name">The name of the namespace.</param>
        /// <param name="description">The description of the namespace.</param>
        /// <param name="actions">The list of all actions within the namepsace.</param>
        /// <param name="messages">The list of all messages within the namespace.</param>
        /// <param name="enumerations">The list of all enumerations within the namespace.</param>
        /// <param name="attributes">The attributes associated with the namespace.</param>
        public Namespace(string name,
            string description,
            IEnumerable<IAction> actions,
            IEnumerable<IMessage> messages,
            IEnumerable<IEnumeration> enumerations,
            IEnumerable<INamespaceAttribute> attributes)
        {
            // The sequences are stored as given, not copied, so equality and hash codes follow any
            // later change to the caller's collections and re-enumerate them on each call.
            Name = name;
            Description = description;
            Actions = actions;
            Messages = messages;
            Enumerations = enumerations;
            Attributes = attributes;
        }
        /// <summary>
        ///     Gets the namespace path expression
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        ///     Gets a human readable description of the namespace.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        ///     Gets the action definitions contained in this namespace.
        /// </summary>
        public IEnumerable<IAction> Actions { get; private set; }

        /// <summary>
        ///     Gets the message definitions contained in this namespace.
        /// </summary>
        public IEnumerable<IMessage> Messages { get; private set; }

        /// <summary>
        ///     Gets the enumeration definitions contained in this namespace.
        /// </summary>
        public IEnumerable<IEnumeration> Enumerations { get; private set; }

        /// <summary>
        ///     Gets the attributes set on the namespace.
        /// </summary>
        public IEnumerable<INamespaceAttribute> Attributes { get; private set; }

        /// <summary>
        ///     Determines if this instance is equal to another.
        /// </summary>
        /// <param name="other">A reference to a possible another instance to test equality with.</param>
        /// <returns>A value of true if the instances are equal (though not necessarily the same instance).</returns>
        public bool Equals(INamespace other)
        {
            // A null other, or an object that is not an INamespace, compares unequal rather than
            // throwing.
            if (other == null)
                return false;
            // Item order in each list is ignored, so two namespaces listing the same actions in a
            // different order are equal; the hash code must keep ignoring order as well or equal
            // instances would hash differently.
            return Name == other.Name &&
                   Description == other.Description &&          
                   Actions.SequenceContentEquals(other.Actions) &&
                   Messages.SequenceContentEquals(other.Messages) &&
                   Enumerations.SequenceContentEquals(other.Enumerations) &&
                   Attributes.SequenceContentEquals<IAttribute>(other.Attributes);
        }
        /// <summary>
        ///     Gets the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Name and Description are dereferenced directly, so a null value for either throws
            // here, while Equals treats two nulls as equal.
            return Name.GetHashCode()
                .Combine(Description.GetHashCode())
                .Combine(Actions.GetHashCodeRegardlessOrder())
                .Combine(Messages.GetHashCodeRegardlessOrder())
                .Combine(Enumerations.GetHashCodeRegardlessOrder())
                .Combine(Attributes.GetHashCodeRegardlessOrder());
        }
        /// <summary>
        ///     Determines if this instance is equal to another.
        /// </summary>
        /// <param name="obj">A reference to a possible another instance to test equality with.</param>
        /// <returns>A value of true if the instances are equal (though not necessarily the same instance).</returns>
        public override bool Equals(object obj)
        {
            // An object that is not an INamespace becomes null through the cast and so compares
            // unequal.
            return Equals(obj as INamespace);
        }

    }
}
