/*
 * Describes a 32-bit integer field with an optional default. Equality and hashing add the default
 * value to the base comparison.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Visitors;

namespace BrariVan.Synapse.Model.Fields
{
    public sealed class IntegerField : BaseField, IIntegerField
    {
        public IntegerField(string name,
                            string description,
                            IEnumerable<IFieldAttribute> attributes,
                            int? defaultValue) : base(name, description, attributes)
        {
            // A null default becomes 0, and HasDefaultValue becomes false to mark that none was
            // given.
            DefaultValue = defaultValue ?? 0;
            HasDefaultValue = defaultValue.HasValue;
        }

        public int DefaultValue { get; private set; }

        public bool HasDefaultValue { get; private set; }

        public override int GetHashCode()
        {
            // Combines the base hash with the stored default, matching the value EqualsTo
            // compares.
            return HashCodeHelper.Combine(base.GetHashCode(), DefaultValue);
        }

        public override string ToString()
        {
            return string.Format("Integer field {0}", Name);
        }

        protected override void OnAccept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override bool EqualsTo(IField other)
        {
            var otherField = other as IIntegerField;
            // Only the stored value is compared. A field with no default therefore equals one
            // whose default is explicitly 0.
            return (otherField != null && DefaultValue == otherField.DefaultValue);
        }
    }
}
