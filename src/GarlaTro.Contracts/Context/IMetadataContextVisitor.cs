namespace GarlaTro.Contracts.Context
{
    /// <summary>
    /// Provides a visitor for a metadata context.
    /// </summary>
    public interface IMetadataContextVisitor
    {
        /// <summary>
        /// Visits the specified scope context.
        /// </summary>
        /// <param name="context">The context.</param>
        void Visit(ScopeApplicabilityContext context);

        /// <summary>
        /// Visits the specified required context.
        /// </summary>
        /// <param name="context">The context.</param>
        void Visit(RequiredApplicabilityContext context);

        /// <summary>
        /// Visits the specified named context.
        /// </summary>
        /// <param name="context">The context.</param>
        void Visit(NamedApplicabilityContext context);

        /// <summary>
        /// Visits the specified permission context.
        /// </summary>
        /// <param name="context">The context.</param>
        void Visit(PermissionMetadataContext context);

        /// <summary>
        /// Visits a composite context. The composite's child
        /// contexts are visited if this method returns True.
        /// </summary>
        /// <param name="context">The context.</param>
        bool VisitEnter(CompositeMetadataContext context);

        /// <summary>
        /// Visits the composite after its child contexts are visited.
        /// </summary>
        /// <param name="context">The context.</param>
        void VisitLeave(CompositeMetadataContext context);

        /// <summary>
        /// Visits the application context.
        /// </summary>
        /// <param name="context">The context.</param>
        void Visit(ApplicationMetadataContext context);

        /// <summary>
        /// Visits the module context.
        /// </summary>
        /// <param name="context">The context.</param>
        void Visit(ModuleMetadataContext context);

        /// <summary>
        /// Visits the provider context.
        /// </summary>
        /// <param name="context">The context.</param>
        void Visit(ProviderMetadataContext context);

        /// <summary>
        /// Visits the order context.
        /// </summary>
        /// <param name="context">The context.</param>
        void Visit(OrderMetadataContext context);

        /// <summary>
        /// Visits the disposal context.
        /// </summary>
        /// <param name="context">The context.</param>
        void Visit(DisposalMetadataContext context);

        /// <summary>
        /// Visits the instance resolution context.
        /// </summary>
        /// <param name="context">The context.</param>
        void Visit(InstanceResolutionMetadataContext context);
    }
}
