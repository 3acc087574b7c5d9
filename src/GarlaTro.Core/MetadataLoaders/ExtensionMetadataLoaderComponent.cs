/*
 * Loads one extension from its metadata. ProcessAsync first waits for the metadata source
 * prerequisite to be resolved through the loader context. It then binds the source to that context
 * and connects the source to the context's batch factory. GetContexts gives the extension's own
 * context items, or none.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Context;
using GarlaTro.Contracts.Metadata;

namespace GarlaTro.Core.MetadataLoaders
{
    /// <summary>
    /// Loads an extension: resolves its metadata source, reads every metadata provider the source
    /// gives and connects the source with the loader's batch factory. The extension's own contexts
    /// (its permission among them) decide whether it loads.
    /// </summary>
    internal sealed class ExtensionMetadataLoaderComponent : BaseMetadataLoaderComponent
    {
        private readonly ExtensionMetadata _metadata;
        private readonly TaskFactory _taskFactory;

        public ExtensionMetadataLoaderComponent(ExtensionMetadata metadata, TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(metadata, "metadata");
            Guard.ArgumentIsNotNull(taskFactory, "taskFactory");

            _metadata = metadata;
            _taskFactory = taskFactory;
        }

        public override Task ProcessAsync(IMetadataLoaderContext context)
        {
            // The continuation runs on the factory's scheduler and binds the source before
            // connecting it. Unwrap makes the returned task finish only when the task returned by
            // Connect does.
            return context
                .GetValueAsync(_metadata.MetadataSourcePrerequisite)
                .ContinueWith(
                    sourceTask =>
                    {
                        // If resolving the source faulted, Result rethrows that failure wrapped in
                        // an AggregateException, and the returned task faults.
                        IMetadataSource source = sourceTask.Result;
                        context.BindMetadataSource(source);
                        return source.Connect(context.MetadataBatchFactory);
                    },
                    CancellationToken.None,
                    TaskContinuationOptions.None,
                    _taskFactory.Scheduler)
                .Unwrap(_taskFactory.Scheduler);
        }

        public override string ToString()
        {
            return string.Format("Extension [{0}]", _metadata.MetadataSourcePrerequisite);
        }

        protected override IEnumerable<BaseMetadataContext> GetContexts()
        {
            // With no context, an empty array is returned, so the extension adds no contexts of
            // its own.
            return _metadata.Context != null ? _metadata.Context.Items : new BaseMetadataContext[0];
        }
    }
}
