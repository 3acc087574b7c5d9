/*
 * Leaf metadata wrapping an arbitrary parameter value, which may be null, and comparing instances
 * by that value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BrariVan.Shell.Contracts.Modularity.Metadata
{
    /// <summary>
    /// Represents metadata about parameter value.
    /// </summary>
    [Serializable]
    [DataContract(Name = "ParameterValueMetadata", Namespace = "autobahn")]
    public sealed class ParameterValueMetadata :
        BaseLeafMetadata,
        IEquatable<ParameterValueMetadata>
    {
        [DataMember(Name = "value", IsRequired = true, Order = 0)]
        private readonly object _parameterValue;

        /// <summary>
        /// Returns a new <see cref="ParameterValueMetadata"/> type.
        /// </summary>
        /// <param name="parameterValue">The parameter value.</param>
        public ParameterValueMetadata(object parameterValue)
        {
            // There is no null guard because null is a valid value here, and the equality members
            // below handle it.
            _parameterValue = parameterValue;
        }

        /// <summary>
        /// Gets the paramter value.
        /// </summary>
        public object ParameterValue => _parameterValue;

        public override bool Equals(object obj) => Equals(obj as ParameterValueMetadata);

        public bool Equals(ParameterValueMetadata other)
        {
            if (other is null)
            {
                return false;

            }
            // The default comparer calls the value's own Equals and treats two nulls as equal. A
            // boxed 5 equals another boxed 5, but two distinct objects of a type without an Equals
            // override do not.
            return EqualityComparer<object>.Default.Equals(other._parameterValue, _parameterValue);
        }

        /// <summary>
        /// The default comparer gives 0 for null, so two null-valued instances, which Equals treats
        /// as equal, also hash the same.
        /// </summary>
        public override int GetHashCode() => EqualityComparer<object>.Default.GetHashCode(_parameterValue);

        protected override void AcceptCore(IUiMetadataVisitor visitor) => visitor.Visit(this);
    }
}
