/*
 * Attribute listing the applications allowed into a private namespace; equality adds that
 * application list to BaseAttribute's name and description.
 */
namespace BrariVan.Synapse.Model.Attributes {
    using System.Collections.Generic;
    using System.Linq;
    using BrariVan.Synapse.Helpers;
    using BrariVan.Synapse.Model.References;
    using BrariVan.Synapse.Model.Visitors;

    public sealed class PrivateNamespaceAttribute : BaseAttribute, IPrivateNamespaceAttribute {
        public const string PrivateNamespaceAttributeName = "PrivateNamespace";
        public const string PrivateNamespaceAttributeDescription = "";

        public PrivateNamespaceAttribute(IEnumerable<IApplicationReference> applications) :
            base(PrivateNamespaceAttributeName, PrivateNamespaceAttributeDescription) {
            Applications = applications;
        }

        public IEnumerable<IApplicationReference> Applications { get; private set; }

        public override int GetHashCode() {
            // The hash ignores order while EqualsTo below is order-sensitive: [A, B] and [B, A]
            // are unequal but hash alike, which still gives equal attributes equal hashes.
            return base.GetHashCode().Combine(Applications.GetHashCodeRegardlessOrder());
        }

        protected override void OnAccept(IAttributeVisitor visitor) {
            visitor.Visit(this);
        }

        protected override bool EqualsTo(IAttribute other) {
            // This direct cast is reached only after the names match, so any attribute named
            // PrivateNamespace is expected to implement IPrivateNamespaceAttribute.
            IPrivateNamespaceAttribute attribute = (IPrivateNamespaceAttribute)other;
            return Applications.SequenceEqual(attribute.Applications);
        }
    }
}
