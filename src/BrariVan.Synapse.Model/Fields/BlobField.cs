/*
 * Describes a binary field, which always reports a default value: an empty byte array.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Visitors;

namespace BrariVan.Synapse.Model.Fields
{
    public sealed class BlobField : BaseField, IBlobField
    {
        /// <summary>
        /// One zero-length array is shared by every instance and returned by each DefaultValue
        /// call.
        /// </summary>
        private static readonly byte[] EmptyBlob = new byte[0];

        public BlobField(string name,
                         string description,
                         IEnumerable<IFieldAttribute> attributes) : base(name, description, attributes)
        {
        }

        public bool HasDefaultValue { get { return true; } }

        public byte[] DefaultValue { get { return EmptyBlob; } }

        public override string ToString()
        {
            return string.Format("Blob field {0}", Name);
        }

        protected override void OnAccept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override bool EqualsTo(IField other)
        {
            // There is no state beyond the base, so two blob fields are equal whenever their name
            // and description match. GetHashCode is inherited unchanged for the same reason.
            return true;
        }
    }
}
