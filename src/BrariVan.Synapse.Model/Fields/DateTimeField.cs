/*
 * Defines a date-time field with an optional default. BaseField.Equals checks concrete type, Name
 * and Description, then calls EqualsTo here to compare defaults. GetHashCode folds the default
 * into the base hash, and Accept reaches the visitor through OnAccept.
 */
using System;
using System.Collections.Generic;
using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Visitors;

namespace BrariVan.Synapse.Model.Fields
{
    /// <summary>
    /// Date and time field with an optional default.
    /// </summary>
    public sealed class DateTimeField : BaseField, IDateTimeField
    {
        public DateTimeField(string name,
                             string description,
                             IEnumerable<IFieldAttribute> attributes,
                             DateTime? defaultValue) : base(name, description, attributes)
        {
            // DateTime.MinValue stands in when no default is given; HasDefaultValue distinguishes
            // it.
            DefaultValue = defaultValue ?? DateTime.MinValue;
            HasDefaultValue = defaultValue.HasValue;
        }

        public DateTime DefaultValue { get; private set; }

        public bool HasDefaultValue { get; private set; }

        public override int GetHashCode()
        {
            // Both hash and EqualsTo use DefaultValue and skip HasDefaultValue, so no default and
            // an explicit DateTime.MinValue compare and hash alike.
            return HashCodeHelper.Combine(base.GetHashCode(), DefaultValue);
        }

        public override string ToString()
        {
            return string.Format("DateTime field {0}", Name);
        }

        protected override void OnAccept(IFieldVisitor visitor)
        {
            // Passing this, typed as DateTimeField, picks the visitor's overload for that type at
            // compile time.
            visitor.Visit(this);
        }

        protected override bool EqualsTo(IField other)
        {
            // Any other field kind casts to null, which makes the result false.
            var otherField = other as IDateTimeField;
            // DateTime equality compares ticks only and ignores Kind.
            return (otherField != null && DefaultValue == otherField.DefaultValue);
        }
    }
}
