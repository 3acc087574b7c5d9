using System;
using System.Runtime.Serialization;
using BrariVan.Common;

namespace GarlaTro.Contracts.Prerequisites
{
    /// <summary>
    /// Represents a generic prerequisite who's value is provided by a prerequisite provider based on a generic type definition.
    /// </summary>
    [DataContract(Name = "GenericProviderPrerequisite")]
    [Serializable]
    public sealed class GenericProviderPrerequisite : Prerequisite<object>
    {
        [DataMember(Name = "genericType", IsRequired = true, Order = 0)]
        private readonly Type _genericType;

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericProviderPrerequisite"/> class.
        /// </summary>
        /// <param name="genericType">The type of the generic.</param>
        public GenericProviderPrerequisite(Type genericType)
            : this(genericType, PrerequisiteOptions.None)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericProviderPrerequisite"/> class.
        /// </summary>
        /// <param name="genericType">Type of the generic.</param>
        /// <param name="options">The options.</param>
        public GenericProviderPrerequisite(Type genericType, PrerequisiteOptions options)
            : base(options)
        {
            Guard.ArgumentIsNotNull(genericType, "genericType");
            // Only open definitions such as List<> are accepted; a closed type like List<int>
            // fails this check.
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
            // The cast is safe because BasePrerequisite.Equals has already matched the runtime
            // types.
            var typedValue = (GenericProviderPrerequisite)(object)other;

            // Two keys with the same options but different generic definitions must not be equal,
            // or they would share a provider.
            return (typedValue._genericType == _genericType);
        }

        protected override int GetHashCodeCore()
        {
            // This replaces the base hash of the requested type, which is object for every
            // instance and would not tell keys apart.
            return _genericType.GetHashCode();
        }
    }
}
