/*
 * Expands an application descriptor into module loader components. ProcessAsync runs Process on
 * the given TaskFactory, and Process pushes one component per module onto the loader context to be
 * processed later. Each module gets the next MetadataOrder in sequence, starting one level below
 * this application's order, plus the same composite context built from the inherited Context's
 * items and the same copy of the application's interceptors. GetContexts supplies the application
 * context followed by one context from each of the descriptor's providers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Descriptors;
using GarlaTro.Core.Metadata;

namespace GarlaTro.Core.MetadataLoaders
{
    /// <summary>
    /// Loads one application: queues a component for each of its modules, one order level below
    /// the application, with the application's contexts and interceptors handed down.
    /// </summary>
    internal sealed class ApplicationLoaderComponent : BaseMetadataLoaderComponent
    {
        private readonly IApplicationDescriptor _descriptor;
        private readonly IFactory<IModuleDescriptor, CompositeMetadataContext, IEnumerable<IMetadataInterceptor>, MetadataOrder, IMetadataLoaderComponent> _childrenFactory;
        private readonly MetadataOrder _order;
        private readonly TaskFactory _taskFactory;

        public ApplicationLoaderComponent(IApplicationDescriptor descriptor, IFactory<IModuleDescriptor, CompositeMetadataContext, IEnumerable<IMetadataInterceptor>, MetadataOrder, IMetadataLoaderComponent> childrenFactory, MetadataOrder order, TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(descriptor, "descriptor");
            Guard.ArgumentIsNotNull(childrenFactory, "childrenFactory");
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");

            _descriptor = descriptor;
            _childrenFactory = childrenFactory;
            _order = order;
            _taskFactory = taskFactory;
        }

        public override Task ProcessAsync(IMetadataLoaderContext context)
        {
            // The context is passed as task state rather than captured in the lambda.
            return _taskFactory.StartNew(state => Process((IMetadataLoaderContext)state), context);
        }

        public override string ToString()
        {
            return string.Format("Application [{0}]", _descriptor.Source);
        }

        protected override IEnumerable<BaseMetadataContext> GetContexts()
        {
            List<BaseMetadataContext> contexts = new List<BaseMetadataContext>();
            // The application context always comes first, followed by the providers' contexts in
            // descriptor order.
            contexts.Add(new ApplicationMetadataContext(_descriptor.Source));

            foreach (var provider in _descriptor.MetadataContextProviders)
            {
                contexts.Add(provider.GetMetadataContext());
            }

            return contexts;
        }

        private void Process(IMetadataLoaderContext context)
        {
            // Because moduleOrder++ passes the current value and then advances it, the first
            // module gets _order.NextLevel() itself and each later module the next value after
            // that.
            MetadataOrder moduleOrder = _order.NextLevel();
            // The list is copied once, and every module receives this same list instance.
            List<IMetadataInterceptor> interceptors = new List<IMetadataInterceptor>(_descriptor.MetadataInterceptors);
            // One composite context is built here and shared by all modules.
            CompositeMetadataContext moduleContext = new CompositeMetadataContext(Context.Items);

            foreach (var moduleDescriptor in _descriptor.Modules)
            {
                // Components are only pushed here, not run, so the returned task finishes as soon
                // as all modules are queued.
                context.PushComponent(_childrenFactory.Create(moduleDescriptor, moduleContext, interceptors, moduleOrder++));
            }
        }
    }
}
