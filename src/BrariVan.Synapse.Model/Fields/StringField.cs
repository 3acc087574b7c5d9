/*
 * Describes a string field with an optional default, where null means "no default". Equality and
 * hashing add the default to the base comparison.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Visitors;

namespace BrariVan.Synapse.Model.Fields
{
    public sealed class StringField : BaseField, IStringField
    {
        public StringField(string name,
                           string description,
                           IEnumerable<IFieldAttribute> attributes,
                           string defaultValue) : base(name, description, attributes)
        {
            DefaultValue = defaultValue;
            // Any non-null string counts as a default.
            HasDefaultValue = defaultValue != null;
        }

        public string DefaultValue { get; private set; }

        public bool HasDefaultValue { get; private set; }

        public override int GetHashCode()
        {
            // Without this check, DefaultValue.GetHashCode would throw for a field with no
            // default. Such fields hash the same way the base does.
            if (DefaultValue == null)
            {
                return base.GetHashCode();
            }
            return HashCodeHelper.Combine(base.GetHashCode(), DefaultValue.GetHashCode());
        }

        public override string ToString()
        {
            return string.Format("String field {0}", Name);
        }

        protected override void OnAccept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override bool EqualsTo(IField other)
        {
            var otherField = other as IStringField;
            // The comparison is ordinal, so two fields without defaults (both null) match.
            return (otherField != null && DefaultValue == otherField.DefaultValue);
        }
    }
}
