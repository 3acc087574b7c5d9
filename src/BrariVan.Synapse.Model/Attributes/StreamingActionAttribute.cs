/*
 * Marker attribute with no data that flags an action as streaming; AttributeHelper's checker
 * detects it through its Visit overload.
 */
namespace BrariVan.Synapse.Model.Attributes {
    using BrariVan.Synapse.Model.Visitors;

    public sealed class StreamingActionAttribute : BaseAttribute, IStreamingActionAttribute {
        public const string StreamAttributeName = "Stream";
        public const string StreamAttributeDescription = "";

        public StreamingActionAttribute() : base(StreamAttributeName, StreamAttributeDescription) {
        }

        public bool Equals(IStreamingActionAttribute other) {
            return base.Equals(other);
        }

        protected override void OnAccept(IAttributeVisitor visitor) {
            visitor.Visit(this);
        }

        protected override bool EqualsTo(IAttribute other) {
            // With no fields of its own, any two streaming attributes are equal once BaseAttribute
            // has matched name and description, and hashing is inherited unchanged.
            return other is IStreamingActionAttribute;
        }
    }
}
