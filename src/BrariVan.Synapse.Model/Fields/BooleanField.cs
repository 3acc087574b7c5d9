/*
 * Describes a boolean field with an optional default. Equality and hashing add the default value
 * to the base comparison.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Visitors;

namespace BrariVan.Synapse.Model.Fields
{
    public sealed class BooleanField : BaseField, IBooleanField
    {
        public BooleanField(string name,
                            string description,
                            IEnumerable<IFieldAttribute> attributes,
                            bool? defaultValue) : base(name, description, attributes)
        {
            // A null default is stored as false, while HasDefaultValue records that no default was
            // given.
            DefaultValue = defaultValue ?? false;
            HasDefaultValue = defaultValue.HasValue;
        }

        public bool DefaultValue { get; private set; }

        public bool HasDefaultValue { get; private set; }

        public override int GetHashCode()
        {
            // Adds the stored default to the base hash, matching what EqualsTo compares.
            return HashCodeHelper.Combine(base.GetHashCode(), DefaultValue);
        }

        public override string ToString()
        {
            return string.Format("Boolean field {0}", Name);
        }

        protected override void OnAccept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override bool EqualsTo(IField other)
        {
            var otherField = other as IBooleanField;
            // Only DefaultValue is compared, not HasDefaultValue. So a field built with a null
            // default and one built with false compare equal.
            return (otherField != null && DefaultValue == otherField.DefaultValue);
        }
    }
}
