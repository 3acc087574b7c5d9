using System.Collections.Generic;
using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Model.Aggregation
{
    /// <summary>
    ///     Associates a list of imported actions with an application reference.
    /// </summary>
    public sealed class ServiceActionEntry : IServiceActionEntry
    {
        /// <summary>
        ///     Constructs an instance of a <see cref="IServiceActionEntry"/> with
        ///     the supplied values.
        /// </summary>
        public ServiceActionEntry(IApplicationReference application, IEnumerable<IActionReference> actions)
        {
            // Application and Actions are dereferenced in Equals and GetHashCode, so neither may
            // be null.
            Application = application;
            Actions = actions;
        }
        /// <summary>
        ///     Gets the reference to an imported application.
        /// </summary>
        public IApplicationReference Application { get; private set; }
        /// <summary>
        ///     Gets a list of references to imported actions.
        /// </summary>
        public IEnumerable<IActionReference> Actions { get; private set; }

        /// <summary>
        ///     Determines if this instance is equal to another.
        /// </summary>
        /// <param name="obj">A reference to a possible another instance to test equality with.</param>
        /// <returns>A value of true if the instances are equal (though not necessarily the same instance).</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as IServiceActionEntry);
        }
        /// <summary>
        ///     Determines if this instance is equal to another.
        /// </summary>
        /// <param name="other">A reference to a possible another instance to test equality with.</param>
        /// <returns>A value of true if the instances are equal (though not necessarily the same instance).</returns>
        public bool Equals(IServiceActionEntry other)
        {
            if (other == null)
                return false;
            // Application is checked first because it is the cheaper comparison; an entry naming a
            // different application is unequal whatever its actions are.
            if (Application.Equals(other.Application) == false)
                return false;
            return Actions.SequenceContentEquals<IStrongReference>(other.Actions);
        }
        /// <summary>
        ///     Gets the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            // Order of Actions is ignored here to match the order-insensitive comparison in
            // Equals.
            return Application.GetHashCode()
            .Combine(Actions.GetHashCodeRegardlessOrder());
        }

    }
}
