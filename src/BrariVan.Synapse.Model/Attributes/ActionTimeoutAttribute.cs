/*
 * Action attribute carrying a timeout in milliseconds, compared and hashed by that value on top of
 * BaseAttribute's name and description.
 */
namespace BrariVan.Synapse.Model.Attributes {
    using BrariVan.Synapse.Helpers;
    using BrariVan.Synapse.Model.Visitors;

    public sealed class ActionTimeoutAttribute : BaseAttribute, IActionTimeoutAttribute {
        public const string TimeoutAttributeName = "Timeout";
        public const string TimeoutAttributeDescription = "";

        public ActionTimeoutAttribute(int timeoutMs)
            : base(TimeoutAttributeName, TimeoutAttributeDescription) {
            TimeoutMs = timeoutMs;
        }

        public int TimeoutMs { get; private set; }

        public override int GetHashCode() {
            return base.GetHashCode().Combine(TimeoutMs);
        }

        protected override bool EqualsTo(IAttribute other) {
            // BaseAttribute.Equals reaches this only after names and descriptions match, so the
            // direct cast relies on every attribute named Timeout implementing
            // IActionTimeoutAttribute; otherwise it throws InvalidCastException.
            IActionTimeoutAttribute attribute = (IActionTimeoutAttribute)other;
            
            return TimeoutMs == attribute.TimeoutMs;
        }

        protected override void OnAccept(IAttributeVisitor visitor) {
            visitor.Visit(this);
        }
    }
}
