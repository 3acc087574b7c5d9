/*
 * Describes a repeated field whose element type is itself an IField, so collections can nest.
 * Equality and hashing recurse into that element description.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Visitors;

namespace BrariVan.Synapse.Model.Fields
{
    public sealed class CollectionField : BaseField, ICollectionField
    {
        public CollectionField(string name,
                               string description,
                               IEnumerable<IFieldAttribute> attributes,
                               IField item) : base(name, description, attributes)
        {
            // The constructor's item parameter becomes Entry. It must be non-null, because
            // GetHashCode and EqualsTo both call into it.
            Entry = item;
        }

        public IField Entry { get; private set; }

        public override int GetHashCode()
        {
            return HashCodeHelper.Combine(base.GetHashCode(), Entry.GetHashCode());
        }

        public override string ToString()
        {
            return string.Format("Collection field {0}", Name);
        }

        protected override void OnAccept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override bool EqualsTo(IField other)
        {
            var otherField = other as ICollectionField;
            // The comparison is recursive. For a collection of collections, Entry.Equals reaches
            // BaseField.Equals on the inner collection field, which compares its own Entry in
            // turn.
            return (otherField != null && Entry.Equals(otherField.Entry));
        }
    }
}
