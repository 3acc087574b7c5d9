/*
 * Immutable message entity holding fields and attributes, with value equality that ignores their
 * order and builds on BaseStrongEntity. MetadataDictionary walks its Fields to find nested message
 * and enumeration references.
 */
namespace BrariVan.Synapse.Model.Entities {
    using System.Collections.Generic;
    using BrariVan.Synapse.Helpers;
    using BrariVan.Synapse.Model.Attributes;
    using BrariVan.Synapse.Model.Fields;
    using BrariVan.Synapse.Model.References;
    using BrariVan.Synapse.Model.Visitors;

    public sealed class Message : BaseStrongEntity, IMessage {
        public Message(
            INameReference name,
            string description,
            IEnumerable<IField> fields,
            IEnumerable<IMessageAttribute> attributes)
            : base(name, description) {
            // Fields are stored as given; the visibility walk and every Equals or GetHashCode call
            // enumerate them again.
            Fields = fields;
            Attributes = attributes;
        }

        public IEnumerable<IField> Fields { get; private set; }

        public IEnumerable<IMessageAttribute> Attributes { get; private set; }

        public override bool Equals(object obj) {
            // Anything that is not an IMessage compares unequal.
            return Equals(obj as IMessage);
        }

        public bool Equals(IMessage other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }

            // Fields should be equal regardless of their sequence order.
            bool result = base.Equals(other) &&
                          Fields.SequenceContentEquals(other.Fields) &&
                          Attributes.SequenceContentEquals(other.Attributes);
            return result;
        }

        public override int GetHashCode() {
            // Fields should have the same hashcode regardless of their sequence order.
            return base.GetHashCode()
                .Combine(Fields.GetHashCodeRegardlessOrder())
                .Combine(Attributes.GetHashCodeRegardlessOrder());
        }

        /// <summary>
        /// Selects the visitor's message overload; traversal of individual fields happens
        /// separately through IField.Accept.
        /// </summary>
        public override void Accept(IEntityVisitor visitor) {
            visitor.Visit(this);
        }
    }
}
