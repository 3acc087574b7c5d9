/*
 * Shared state for metadata loading. Components push further components onto the context, and
 * metadata providers are bound as an observable source or read one at a time with the component
 * they came from. The context also resolves prerequisite values asynchronously and supplies a
 * factory for disposable batch scopes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.MetadataLoaders
{
    internal interface IMetadataLoaderContext
    {
        IFactory<IDisposable> MetadataBatchFactory { get; }

        void PushComponent(IMetadataLoaderComponent component);

        void PushComponents(IEnumerable<IMetadataLoaderComponent> components);

        void BindMetadataSource(IObservable<IMetadataProvider> metadataSource);

        /// <summary>
        /// The source component is passed alongside the provider so the read can be associated with
        /// the component that produced it.
        /// </summary>
        Task ReadMetadataProvider(IMetadataProvider metadataProvider, IMetadataLoaderComponent source);

        Task<T> GetValueAsync<T>(Prerequisite<T> prerequisite);
    }
}
