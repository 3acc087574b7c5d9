/*
 * Implements IAttributeVisitor with one Visit overload per attribute kind, and each overload does
 * nothing, so visiting any attribute with this class has no effect.
 */
namespace BrariVan.Synapse.Model.ContractClasses
{
    using BrariVan.Synapse.Model.Attributes;
    using BrariVan.Synapse.Model.Visitors;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    internal abstract class BaseAttributeVisitorContract : IAttributeVisitor
    {
        void IAttributeVisitor.Visit(IActionObsoleteAttribute attribute)
        {
        }

        void IAttributeVisitor.Visit(IActionTimeoutAttribute attribute)
        {
        }

        void IAttributeVisitor.Visit(IStreamingActionAttribute attribute)
        {
        }

        void IAttributeVisitor.Visit(IPrivateNamespaceAttribute attribute)
        {
        }

        /// <summary>
        /// Unlike the four explicit overloads above, this one is public, so it can also be called
        /// directly on a derived class.
        /// </summary>
        public void Visit(ILaunchBehaviourAttribute attribute)
        {
        }
    }
}
