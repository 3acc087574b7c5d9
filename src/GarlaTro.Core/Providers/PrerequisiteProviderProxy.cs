/*
 * Routes every query for one prerequisite to a single provider, chosen as providers are
 * registered. Reads use Interlocked.CompareExchange with null as both value and comparand. This
 * changes nothing but gives an atomic, fenced read of the current provider. RegisterProvider
 * prefers a non-faulted provider and completes on the first one. OnComplete installs a faulted
 * provider that reports a missing provider when none was registered.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts.Exceptions;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.Core.Providers.PrerequisiteProviderFactories;

namespace GarlaTro.Core.Providers
{
    internal sealed class PrerequisiteProviderProxy : BasePrerequisiteProviderProxy
    {
        public PrerequisiteProviderProxy(BasePrerequisite prerequisite, IPrerequisiteProviderDecoratorFactory factory, TaskFactory taskFactory, IPrerequisiteProviderAggregator aggregator)
            : base(taskFactory, aggregator)
        {
            Guard.ArgumentIsNotNull(factory, "factory", null);
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite", null);
            _prerequisite = prerequisite;
            _factory = factory;
        }

        protected override bool GetIsFaultedImpl(BasePrerequisite prerequisite)
        {
            // Each Impl method forwards to whichever provider is current at the moment of the
            // call.
            return Interlocked.CompareExchange(ref _prerequisiteProvider, null, null).GetIsFaulted(prerequisite);
        }

        protected override Task<bool> GetIsFaultedImplAsync(BasePrerequisite prerequisite)
        {
            return Interlocked.CompareExchange(ref _prerequisiteProvider, null, null).GetIsFaultedAsync(prerequisite);
        }

        protected override Task<bool> GetIsPermittedImplAsync(BasePrerequisite prerequisite)
        {
            return Interlocked.CompareExchange(ref _prerequisiteProvider, null, null).GetIsPermittedAsync(prerequisite);
        }

        protected override IObservable<bool> GetObservableIsPermittedImpl(BasePrerequisite prerequisite)
        {
            return Interlocked.CompareExchange(ref _prerequisiteProvider, null, null).ObservePermission(prerequisite);
        }

        protected override bool GetIsPermittedImpl(BasePrerequisite prerequisite)
        {
            return Interlocked.CompareExchange(ref _prerequisiteProvider, null, null).GetIsPermitted(prerequisite);
        }

        protected override Task<T> GetValueImplAsync<T>(BasePrerequisite prerequisite)
        {
            return Interlocked.CompareExchange(ref _prerequisiteProvider, null, null).GetValueAsync<T>(prerequisite);
        }

        protected override T GetValueImpl<T>(BasePrerequisite prerequisite)
        {
            return Interlocked.CompareExchange(ref _prerequisiteProvider, null, null).GetValue<T>(prerequisite);
        }

        protected override IObservable<T> GetObservableValueImpl<T>(BasePrerequisite prerequisite)
        {
            return Interlocked.CompareExchange(ref _prerequisiteProvider, null, null).ObserveValue<T>(prerequisite);
        }

        protected override void RegisterProvider(IPrerequisiteProviderDecorator provider)
        {
            // A provider that reports itself faulted for this prerequisite is kept only as a
            // fallback. It is stored if nothing is stored yet and does not complete the proxy, so
            // a later healthy provider can replace it. Example: faulted A registered, then healthy
            // B, leaves B stored and completed.
            if (provider.GetIsFaulted(_prerequisite))
            {
                Interlocked.CompareExchange(ref _prerequisiteProvider, provider, null);
                return;
            }
            // A healthy provider overwrites any fallback unconditionally and then calls Complete.
            Interlocked.Exchange(ref _prerequisiteProvider, provider);
            Complete();
        }

        protected override void OnComplete()
        {
            // If completion arrives with nothing registered, a faulted provider built by the
            // factory takes the slot, so later queries report a
            // MissingPrerequisiteProviderException for this prerequisite. The compare-with-null
            // keeps any provider that arrived in between.
            if (Interlocked.CompareExchange(ref _prerequisiteProvider, null, null) == null)
            {
                Interlocked.CompareExchange(ref _prerequisiteProvider, _factory.CreateFaulted(new MissingPrerequisiteProviderException(_prerequisite)), null);
            }
        }

        private readonly BasePrerequisite _prerequisite;

        private readonly IPrerequisiteProviderDecoratorFactory _factory;

        private IPrerequisiteProviderDecorator _prerequisiteProvider;
    }
}
