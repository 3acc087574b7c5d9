/*
 * Expands one module descriptor into child loader components. ProcessAsync runs Process on the
 * given task factory. Process combines the module's interceptors with the parent's, and the
 * inherited Context items with the parent context's items. It then asks the child factory for one
 * component per metadata provider descriptor and pushes each onto the loader context. GetContexts
 * supplies the module's own contexts: a ModuleMetadataContext for the descriptor's Source,
 * followed by one context from each context provider.
 */
namespace GarlaTro.Core.MetadataLoaders
{
    using System.Collections.Generic;
    using System.Reactive.Disposables;
    using System.Threading.Tasks;

    using BrariVan.Common;

    using GarlaTro.Contracts;
    using GarlaTro.Contracts.Context;
    using GarlaTro.Contracts.Descriptors;
    using GarlaTro.Contracts.Metadata;
    using GarlaTro.Core.Metadata;

    internal sealed class ModuleLoaderComponent : BaseMetadataLoaderComponent
    {
        private readonly IModuleDescriptor _descriptor;

        private readonly CompositeMetadataContext _parentContext;

        private readonly IEnumerable<IMetadataInterceptor> _parentInterceptors;

        /// <summary>
        /// This module's position; its children are numbered from the next level of this order.
        /// </summary>
        private readonly MetadataOrder _order;

        private readonly TaskFactory _taskFactory;

        private readonly IFactory<IMetadataProviderDescriptor, CompositeMetadataContext, IEnumerable<IMetadataInterceptor>, MetadataOrder, IMetadataLoaderComponent> _childrenFactory;

        /// <summary>
        /// Arguments are stored without null checks, so a null shows up only when it is first used.
        /// </summary>
        public ModuleLoaderComponent(IModuleDescriptor descriptor, CompositeMetadataContext parentContext, IEnumerable<IMetadataInterceptor> parentInterceptors, IFactory<IMetadataProviderDescriptor, CompositeMetadataContext, IEnumerable<IMetadataInterceptor>, MetadataOrder, IMetadataLoaderComponent> childrenFactory, MetadataOrder order, TaskFactory taskFactory)
        {
            _descriptor = descriptor;
            _parentContext = parentContext;
            _parentInterceptors = parentInterceptors;
            _childrenFactory = childrenFactory;
            _order = order;
            _taskFactory = taskFactory;
        }

        public override Task ProcessAsync(IMetadataLoaderContext context)
        {
            // The loader context is passed as the task's state object, and Process runs on the
            // factory's scheduler.
            return _taskFactory.StartNew(state => Process((IMetadataLoaderContext)state), context);
        }

        public override string ToString()
        {
            return string.Format("Module [{0}]", _descriptor.Source);
        }

        protected override IEnumerable<BaseMetadataContext> GetContexts()
        {
            List<BaseMetadataContext> contexts = new List<BaseMetadataContext>();

            // The module's own context always comes first, ahead of provider-supplied contexts.
            ModuleMetadataContext predefinedContexts = new ModuleMetadataContext(_descriptor.Source);
            contexts.Add(predefinedContexts);

            foreach (var provider in _descriptor.MetadataContextProviders)
            {
                contexts.Add(provider.GetMetadataContext());
            }

            return contexts;
        }

        private void Process(IMetadataLoaderContext context)
        {
            // Each call starts again from NextLevel, so repeated processing assigns the same
            // orders.
            MetadataOrder requirementOrder = _order.NextLevel();
            // The module's interceptors come before the parent's in the list handed to children.
            List<IMetadataInterceptor> interceptors = new List<IMetadataInterceptor>(_descriptor.MetadataInterceptors);
            interceptors.AddRange(_parentInterceptors);

            // The module's contexts come before the parent's, and one composite is shared by every
            // child.
            List<BaseMetadataContext> contexts = new List<BaseMetadataContext>(Context.Items);
            contexts.AddRange(_parentContext.Items);
            CompositeMetadataContext compositeContext = new CompositeMetadataContext(contexts);
            foreach (var requirementDescriptor in _descriptor.MetadataProviders)
            {
                // The postfix ++ passes the current order to this child and then moves to the next
                // value, so children are numbered in descriptor order.
                var childrenComponent = _childrenFactory.Create(requirementDescriptor, compositeContext, interceptors, requirementOrder++);

                // Children are only queued on the loader context here, not processed inline.
                context.PushComponent(childrenComponent);
            }
        }
    }
}
