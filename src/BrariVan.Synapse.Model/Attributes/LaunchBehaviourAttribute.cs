/*
 * Wraps one LaunchBehaviour value in an attribute whose equality depends only on that value, and
 * lets visitors reach it through its own Visit overload.
 */
namespace BrariVan.Synapse.Model.Attributes {
    using BrariVan.Synapse.Model.Visitors;

    /// <summary>
    /// Carries the LaunchBehaviour of an action. AttributeHelper's checker finds it through
    /// ILaunchBehaviourAttribute.
    /// </summary>
    public sealed class LaunchBehaviourAttribute : BaseAttribute, ILaunchBehaviourAttribute {
        public const string AttributeName = "LaunchBehaviour";
        public const string AttributeDescription = "";

        public LaunchBehaviourAttribute(LaunchBehaviour launchBehaviour) : base(AttributeName, AttributeDescription) {
            LaunchBehaviour = launchBehaviour;
        }

        public LaunchBehaviour LaunchBehaviour { get; }

        public bool Equals(ILaunchBehaviourAttribute other) {
            return base.Equals(other);
        }

        protected override void OnAccept(IAttributeVisitor visitor) {
            // Passing this picks the visitor's overload for LaunchBehaviourAttribute at compile
            // time.
            visitor.Visit(this);
        }

        protected override bool EqualsTo(IAttribute other) {
            // Any other attribute type is unequal; two instances match when their LaunchBehaviour
            // values are equal under the static Equals.
            return other is LaunchBehaviourAttribute attribute && Equals(attribute.LaunchBehaviour, LaunchBehaviour);
        }
    }
}
