#region Using Directives

using BrariVan.Common;

#endregion

namespace GarlaTro.Contracts.Context
{
    /// <summary>
    /// Base implementation of the metadata context visitor.
    /// </summary>
    /// <remarks>
    /// Inherit from this class when you are interested in overriding one or more specific metadata context
    /// processing methods.
    /// </remarks>
    public abstract class BaseMetadataContextVisitor : IMetadataContextVisitor
    {
        /// <summary>
        /// Visits the specified metadata context.
        /// </summary>
        /// <param name="context">
        /// The metadata context.
        /// </param>
        public virtual void Visit(ScopeApplicabilityContext context)
        {
            // Every default visit method only validates its argument, so a derived visitor
            // overrides just the context kinds it cares about and ignores the rest.
            Guard.ArgumentIsNotNull(context, "context");
        }

        /// <summary>
        /// Visits the specified metadata context.
        /// </summary>
        /// <param name="context">
        /// The metadata context.
        /// </param>
        public virtual void Visit(RequiredApplicabilityContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");
        }

        /// <summary>
        /// Visits the specified metadata context.
        /// </summary>
        /// <param name="context">
        /// The metadata context.
        /// </param>
        public virtual void Visit(NamedApplicabilityContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");
        }

        /// <summary>
        /// Visits the specified visit context.
        /// </summary>
        /// <param name="context">
        /// The visit context.
        /// </param>
        public virtual void Visit(PermissionMetadataContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");
        }

        /// <summary>
        /// Returning true lets a composite's children be visited by default; an override returning
        /// false skips both the children and VisitLeave.
        /// </summary>
        public virtual bool VisitEnter(CompositeMetadataContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            return true;
        }

        /// <summary>
        /// Called only after VisitEnter returned true and every child has been visited.
        /// </summary>
        public virtual void VisitLeave(CompositeMetadataContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");            
        }

        /// <summary>
        /// Visits the specified metadata context.
        /// </summary>
        /// <param name="context">
        /// The metadata context.
        /// </param>
        public virtual void Visit(ApplicationMetadataContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

        }

        public virtual void Visit(ModuleMetadataContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");
        }

        public virtual void Visit(ProviderMetadataContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");
        }

        public virtual void Visit(OrderMetadataContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");
        }

        public virtual void Visit(DisposalMetadataContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");
        }

        /// <summary>
        /// Visits the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        public virtual void Visit(InstanceResolutionMetadataContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");
        }
    }
}
