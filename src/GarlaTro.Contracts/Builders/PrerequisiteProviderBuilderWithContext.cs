/*
 * Counterpart of PrerequisiteBuilderWithContext for providers. WithContext stores a context
 * function on the shared metadata builder and changes the context type for the next step.
 * WithInstance stores a callback that casts its argument to TDependencyContext and returns the
 * provider from providerFunc. Both steps pass the same MetadataBuilder forward, so nothing is
 * copied between steps.
 */
using BrariVan.Common;
using System;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders
{
    public class PrerequisiteProviderBuilderWithContext<TDependencyContext> : BasePrerequisiteProviderMetadataBuilderContainer
    {
        internal PrerequisiteProviderBuilderWithContext(IPrerequisiteProviderMetadataBuilder metadataBuilder) : base(metadataBuilder)
        { }

        public PrerequisiteProviderBuilderWithContext<TContext> WithContext<TContext>(Func<IPrerequisiteCallbackContext, TContext> contextFunc)
        {
            Guard.ArgumentIsNotNull(contextFunc, "contextFunc");

            MetadataBuilder.WithContext(context => contextFunc(context));

            return new PrerequisiteProviderBuilderWithContext<TContext>(MetadataBuilder);
        }

        public PrerequisiteProviderBuilderWithInstance<TProvider> WithInstance<TProvider>(Func<TDependencyContext, TProvider> providerFunc)
        {
            Guard.ArgumentIsNotNull(providerFunc, "providerFunc");

            // The cast inside the stored callback fails at run time unless the object passed in is
            // a TDependencyContext.
            MetadataBuilder.WithInstance(context => providerFunc((TDependencyContext)context));

            return new PrerequisiteProviderBuilderWithInstance<TProvider>(MetadataBuilder);
        }
    }
}
