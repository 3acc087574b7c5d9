/*
 * Describes a field typed by a referenced enumeration, with an optional default held as a string.
 * Equality adds the default and the enumeration reference to the base comparison, and the hash
 * mixes in both.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Model.Visitors;

namespace BrariVan.Synapse.Model.Fields
{
    public sealed class EnumField : BaseField, IEnumField
    {
        public EnumField(string name,
                         string description,
                         IEnumerable<IFieldAttribute> attributes,
                         IEnumerationReference enumeration,
                         string defaultValue) : base(name, description, attributes)
        {
            Enumeration = enumeration;
            DefaultValue = defaultValue;
            // Only a null default means "no default". The string is kept as given and is not
            // checked against the enumeration's values here.
            HasDefaultValue = defaultValue != null;
        }

        public IEnumerationReference Enumeration { get; private set; }

        public string DefaultValue { get; private set; }

        public bool HasDefaultValue { get; private set; }

        public override int GetHashCode()
        {
            // Nests two Combine calls: first the base hash with DefaultValue, then that result
            // with the enumeration's hash. Enumeration must be non-null.
            return HashCodeHelper.Combine(HashCodeHelper.Combine(base.GetHashCode(), DefaultValue), Enumeration.GetHashCode());
        }

        public override string ToString()
        {
            return string.Format("Enum field {0}", Name);
        }

        protected override void OnAccept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override bool EqualsTo(IField other)
        {
            var otherField = other as IEnumField;
            // Defaults are compared with ordinal string ==, so two null defaults match. The
            // enumeration references must also be equal, which for BaseStrongReference-based
            // references means the same type, namespace and name.
            return (otherField != null && DefaultValue == otherField.DefaultValue && Enumeration.Equals(otherField.Enumeration));
        }
    }
}
