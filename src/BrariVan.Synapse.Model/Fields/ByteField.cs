/*
 * Describes a byte field with an optional default. Equality and hashing add the default value to
 * the base comparison.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Visitors;

namespace BrariVan.Synapse.Model.Fields
{
    public sealed class ByteField : BaseField, IByteField
    {
        public ByteField(string name,
                         string description,
                         IEnumerable<IFieldAttribute> attributes,
                         byte? defaultValue) : base(name, description, attributes)
        {
            // A null default is stored as 0, while HasDefaultValue stays false to record that none
            // was given.
            DefaultValue = defaultValue ?? 0;
            HasDefaultValue = defaultValue.HasValue;
        }

        public byte DefaultValue { get; private set; }

        public bool HasDefaultValue { get; private set; }

        public override int GetHashCode()
        {
            // Adds the stored default to the base hash, in step with EqualsTo.
            return HashCodeHelper.Combine(base.GetHashCode(), DefaultValue);
        }

        public override string ToString()
        {
            return string.Format("Byte field {0}", Name);
        }

        protected override void OnAccept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override bool EqualsTo(IField other)
        {
            var otherField = other as IByteField;
            // HasDefaultValue is not compared, so a null default and an explicit 0 give equal
            // fields.
            return (otherField != null && DefaultValue == otherField.DefaultValue);
        }
    }
}
