/*
 * Describes a field that embeds another message, identified by a message reference. Equality and
 * hashing add that reference to the base comparison.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Helpers;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Model.Visitors;

namespace BrariVan.Synapse.Model.Fields
{
    public sealed class MessageField : BaseField, IMessageField
    {
        public MessageField(string name,
                            string description,
                            IEnumerable<IFieldAttribute> attributes,
                            IMessageReference message) : base(name, description, attributes)
        {
            // Must be non-null, because GetHashCode and EqualsTo both call into it.
            Message = message;
        }

        public IMessageReference Message { get; private set; }

        public override int GetHashCode()
        {
            return HashCodeHelper.Combine(base.GetHashCode(), Message.GetHashCode());
        }

        public override string ToString()
        {
            return string.Format("Message field {0}", Name);
        }

        protected override void OnAccept(IFieldVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override bool EqualsTo(IField other)
        {
            var otherField = other as IMessageField;
            // Compares the reference only, not the referenced message's contents. For
            // MessageReference that means the same namespace and the same name and version.
            return (otherField != null && Message.Equals(otherField.Message));
        }
    }
}
