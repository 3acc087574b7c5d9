/*
 * Describes a double-precision field with an optional default. Equality and hashing add the
 * default value to the base comparison.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Visitors;

namespace BrariVan.Synapse.Model.Fields
{
    public sealed class DoubleField : BaseField, IDoubleField
    {
        public DoubleField(string name,
                           string description,
                           IEnumerable<IFieldAttribute> attributes,
                           double? defaultValue) : base(name, description, attributes)
        {
            // A null default is stored as 0d, and HasDefaultValue keeps track of whether a value
            // was actually supplied.
            DefaultValue = defaultValue ?? 0d;
            HasDefaultValue = defaultValue.HasValue;
        }

        public double DefaultValue { get; private set; }

        public bool HasDefaultValue { get; private set; }

        public override int GetHashCode()
        {
            // Mixes the stored default into the base hash, mirroring EqualsTo.
            return HashCodeHelper.Combine(base.GetHashCode(), DefaultValue);
        }

        public override string ToString()
        {
            return string.Format("Double field {0}", Name);
        }

        protected override void OnAccept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override bool EqualsTo(IField other)
        {
            var otherField = other as IDoubleField;
            // Defaults are compared with ==. HasDefaultValue is ignored, so "no default" and an
            // explicit 0d match.
            return (otherField != null && DefaultValue == otherField.DefaultValue);
        }
    }
}
