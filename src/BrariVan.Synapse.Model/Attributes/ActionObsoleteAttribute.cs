/*
 * Action attribute that marks an action obsolete and carries an explanatory message; equality and
 * hashing extend BaseAttribute with that message.
 */
namespace BrariVan.Synapse.Model.Attributes {
    using BrariVan.Synapse.Helpers;
    using BrariVan.Synapse.Model.Visitors;

    public sealed class ActionObsoleteAttribute : BaseAttribute, IActionObsoleteAttribute {
        public const string ObsoleteAttributeName = "Obsolete";
        public const string ObsoleteAttributeDescription = "";

        public ActionObsoleteAttribute(string message)
            : base(ObsoleteAttributeName, ObsoleteAttributeDescription) {
            Message = message;
        }

        public string Message { get; private set; }

        public override int GetHashCode() {
            // Message must be non-null here, although Equals tolerates a null message through ==.
            return base.GetHashCode().Combine(Message.GetHashCode());
        }

        protected override bool EqualsTo(IAttribute other) {
            // The as-cast with a null check makes EqualsTo return false instead of throwing when
            // the other attribute shares the name and description but has another type.
            IActionObsoleteAttribute attribute = other as IActionObsoleteAttribute;
            return !ReferenceEquals(attribute, null) && Message == attribute.Message;
        }

        protected override void OnAccept(IAttributeVisitor visitor) {
            visitor.Visit(this);
        }
    }
}
