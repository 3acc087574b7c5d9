using BrariVan.Synapse.Model.Attributes;

namespace BrariVan.Synapse.Model.Visitors
{
    /// <summary>
    /// Visits attributes
    /// </summary>
    public interface IAttributeVisitor
    {
        /// <summary>
        /// Visit action attribute from <see cref="IActionAttribute"/>
        /// </summary>
        void Visit(IActionObsoleteAttribute attribute);

        /// <summary>
        /// Visit action attribute from <see cref="IActionAttribute"/>
        /// </summary>
        void Visit(IActionTimeoutAttribute attribute);

        /// <summary>
        /// Visit <see cref="IStreamingActionAttribute"/>
        /// </summary>
        void Visit(IStreamingActionAttribute attribute);

        /// <summary>
        /// Visit action attribute from <see cref="IActionAttribute"/>
        /// </summary>
        void Visit(ILaunchBehaviourAttribute attribute);

        /// <summary>
        /// Visit namespace attribute from <see cref="INamespaceAttribute"/>
        /// </summary>
        void Visit(IPrivateNamespaceAttribute attribute);
    }
}
