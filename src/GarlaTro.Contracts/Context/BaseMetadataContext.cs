#region Using Directives

using System;
using System.ComponentModel;
using System.Runtime.Serialization;

#endregion

namespace GarlaTro.Contracts.Context
{
    /// <summary>
    /// Defines the contract for custom metadata context processing. 
    /// </summary>
    [Serializable, DataContract, ImmutableObject(true)]
    [KnownType(typeof(PermissionMetadataContext))]
    [KnownType(typeof(CompositeMetadataContext))]
    [KnownType(typeof(ApplicationMetadataContext))]
    [KnownType(typeof(ModuleMetadataContext))]
    [KnownType(typeof(ProviderMetadataContext))]
    [KnownType(typeof(NamedApplicabilityContext))]
    [KnownType(typeof(ScopeApplicabilityContext))]
    [KnownType(typeof(RequiredApplicabilityContext))]
    [KnownType(typeof(DisposalMetadataContext))]
    [KnownType(typeof(InstanceResolutionMetadataContext))]
    public abstract class BaseMetadataContext : IEquatable<BaseMetadataContext>
    {
        /// <summary>
        /// Accepts the specified visitor.
        /// </summary>
        /// <param name="visitor"> The visitor. </param>
        public abstract void Accept(IMetadataContextVisitor visitor);

        /// <summary>
        /// Equalses the core.
        /// </summary>
        /// <param name="other"> The other. </param>
        /// <returns> </returns>
        protected abstract bool EqualsCore(BaseMetadataContext other);

        /// <summary>
        /// Gets the hash code core.
        /// </summary>
        /// <returns> </returns>
        protected abstract int GetHashCodeCore();

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="BaseMetadataContext"/>.
        /// </returns>
        public sealed override int GetHashCode()
        {
            // Sealed so that derived types supply hashing only through GetHashCodeCore and stay
            // consistent with EqualsCore.
            return GetHashCodeCore();
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to the current <see cref="BaseMetadataContext"/>. 
        /// </summary>
        /// <returns>
        /// true if the specified value is equal to the current value; otherwise, false.
        /// </returns>
        /// <param name="obj">
        /// The <see cref="object"/> to compare with the current <see cref="BaseMetadataContext"/>. 
        /// </param>
        /// <filterpriority>2</filterpriority>
        public sealed override bool Equals(object obj)
        {
            return Equals(obj as BaseMetadataContext);
        }

        /// <summary>
        /// Determines whether the specified <see cref="BaseMetadataContext"/> is equal to the current <see cref="BaseMetadataContext"/>.
        /// </summary>
        /// <param name="other">The <see cref="BaseMetadataContext"/> to compare with the current <see cref="BaseMetadataContext"/>.</param>
        /// <returns>true if the specified <see cref="BaseMetadataContext"/> is equal to the current <see cref="BaseMetadataContext"/>; otherwise, false.</returns>
        public bool Equals(BaseMetadataContext other)
        {
            // The exact runtime type check ensures EqualsCore is only called with an object of its
            // own type, which is why the overrides can cast without a check. Null is never equal.
            return other != null && GetType() == other.GetType() && EqualsCore(other);
        }
    }
}
