using System;
using System.Runtime.Serialization;
using BrariVan.Common;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Represents a generic prerequisite who's value is provided by a prerequisite provider based on a generic type definition.
    /// </summary>
    [DataContract(Name = "KeyedGenericProviderPrerequisite")]
    [Serializable]
    public sealed class KeyedGenericProviderPrerequisite<TKey> : KeyedPrerequisite<TKey, object>
    {
        [DataMember(Name = "genericType", IsRequired = true, Order = 0)]
        private readonly Type _genericType;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyedGenericProviderPrerequisite{TKey}" /> class.
        /// </summary>
        /// <param name="genericType">The type of the generic.</param>
        public KeyedGenericProviderPrerequisite(Type genericType)
            : this(genericType, default(TKey), PrerequisiteOptions.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyedGenericProviderPrerequisite{TKey}" /> class.
        /// </summary>
        /// <param name="genericType">The type of the generic.</param>
        /// <param name="key">The key.</param>
        public KeyedGenericProviderPrerequisite(Type genericType, TKey key)
            : this(genericType, key, PrerequisiteOptions.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyedGenericProviderPrerequisite{TKey}" /> class.
        /// </summary>
        /// <param name="genericType">Type of the generic.</param>
        /// <param name="key">The key.</param>
        /// <param name="options">The options.</param>
        public KeyedGenericProviderPrerequisite(Type genericType, TKey key, PrerequisiteOptions options)
            : base(key, options)
        {
            Guard.ArgumentIsNotNull(genericType, "genericType");
            // Only open generic definitions are accepted; closed types fail this check.
            Guard.IsTrue(genericType.IsGenericTypeDefinition);

            _genericType = genericType;
        }

        /// <summary>
        /// Gets the generic type.
        /// </summary>
        public Type GenericType
        {
            get
            {
                return _genericType;
            }
        }

        protected override bool EqualsCore(BasePrerequisite other)
        {
            // The cast relies on the runtime type match that BasePrerequisite.Equals makes before
            // calling this.
            var typedValue = (KeyedGenericProviderPrerequisite<TKey>)(object)other;

            // Both the generic definition and the base keyed comparison must match, so the same
            // definition under two different keys stays distinct.
            return (typedValue._genericType == _genericType) && base.EqualsCore(other);
        }

        protected override int GetHashCodeCore()
        {
            // The definition's hash is XORed with the base keyed hash. Equal objects still hash
            // the same, since both parts follow the fields compared in EqualsCore.
            return _genericType.GetHashCode() ^ base.GetHashCodeCore();
        }
    }
}
