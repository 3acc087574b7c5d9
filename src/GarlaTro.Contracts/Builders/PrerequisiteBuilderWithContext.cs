/*
 * Steps of the fluent chain that come before an instance is chosen. WithContext can swap the
 * context type the instance callback receives, and WithInstance moves on to the builder that
 * declares what the instance provides. Each step passes the same MetadataBuilder forward, so all
 * settings accumulate in one place.
 */
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts.Builders
{
    public class PrerequisiteBuilderWithContext<TContext> : BasePrerequisiteProviderMetadataBuilderContainer
    {
        internal PrerequisiteBuilderWithContext(IPrerequisiteProviderMetadataBuilder metadataBuilder) : base(metadataBuilder)
        { }

        public PrerequisiteBuilderWithContext<T> WithContext<T>(System.Func<IPrerequisiteCallbackContext, T> contextFunc)
        {
            Guard.ArgumentIsNotNull(contextFunc, "contextFunc");

            // The context function is stored on the shared metadata builder, and the returned
            // builder reuses that builder instead of copying it.
            MetadataBuilder.WithContext(context => contextFunc(context));

            return new PrerequisiteBuilderWithContext<T>(MetadataBuilder);
        }

        public PrerequisiteBuilderWithInstance<TPrerequisite> WithInstance<TPrerequisite>(System.Func<TContext, TPrerequisite> instanceFunc)
        {
            Guard.ArgumentIsNotNull(instanceFunc, "instanceFunc");

            // The stored callback casts its argument to TContext. The cast fails at run time
            // unless the object the callback receives is a TContext.
            MetadataBuilder.WithInstance(context => instanceFunc((TContext)context));

            return new PrerequisiteBuilderWithInstance<TPrerequisite>(MetadataBuilder);
        }
    }
}
