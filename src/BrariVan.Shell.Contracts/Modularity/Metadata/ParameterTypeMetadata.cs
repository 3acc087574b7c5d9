/*
 * Leaf metadata recording a parameter's Type, which must be non-null when constructed. Instances
 * are equal when they hold the same Type, and the hash comes from that Type, so equal instances
 * hash alike.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Common;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents metadata parameter type.
    /// </summary>
    [Serializable]
    [DataContract(Name = "ParameterTypeMetadata", Namespace = "autobahn")]
    public sealed class ParameterTypeMetadata :
        BaseLeafMetadata,
        IEquatable<ParameterTypeMetadata>
    {
        [DataMember(Name = "type", IsRequired = true, Order = 0)]
        private readonly Type _parameterType;

        /// <summary>
        /// Returns a new <see cref="ParameterTypeMetadata"/> type.
        /// </summary>
        /// <param name="parameterType">The parameter type.</param>
        public ParameterTypeMetadata(Type parameterType)
        {
            Guard
            .ArgumentIsNotNull(parameterType, nameof(parameterType));

            _parameterType = parameterType;
        }

        /// <summary>
        /// Gets the parameter type.
        /// </summary>
        public Type ParameterType => _parameterType;

        public override bool Equals(object obj) => Equals(obj as ParameterTypeMetadata);

        public bool Equals(ParameterTypeMetadata other)
        {
            if (other is null)
            {
                return false;

            }
            // The Type == operator treats typeof(int) and typeof(int?) as different, while two
            // lookups of typeof(int) are equal.
            return other._parameterType == _parameterType;
        }

        /// <summary>
        /// Consistent with Equals, because equal instances hold the same Type object.
        /// </summary>
        public override int GetHashCode() => _parameterType.GetHashCode();

        protected override void AcceptCore(IUiMetadataVisitor visitor) => visitor.Visit(this);
    }
}
