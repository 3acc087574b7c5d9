/*
 * Routes value lookups through a resolution context when the current instance-context scope holds
 * one under the configured key. GetValue and GetValueAsync both capture the current scope and try
 * to get that context. Without it, they call the inner provider directly. With it, they pass the
 * context a small factory that calls the inner provider, keyed by the prerequisite, through
 * GetOrAdd or GetOrAddAsync.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts.InstanceContexts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Core.Providers
{
    internal sealed class ResolutionContextPrerequisiteProviderDecorator : BasePrerequisiteProviderDecorator
    {
        /// <summary>
        /// Value-type factory carrying the inner provider and prerequisite, so the context can
        /// reach the inner provider through IFactory without a closure.
        /// </summary>
        private struct ValueFactory<T> : IFactory<T>
        {
            private readonly BasePrerequisite _prerequisite;

            private readonly IPrerequisiteProviderDecorator _provider;

            public ValueFactory(IPrerequisiteProviderDecorator provider, BasePrerequisite prerequisite)
            {
                _provider = provider;
                _prerequisite = prerequisite;
            }

            public T Create()
            {
                return _provider.GetValue<T>(_prerequisite);
            }
        }

        private struct ValueTaskFactory<T> : IFactory<Task<T>>
        {
            private readonly BasePrerequisite _prerequisite;

            private readonly IPrerequisiteProviderDecorator _provider;

            public ValueTaskFactory(IPrerequisiteProviderDecorator provider, BasePrerequisite prerequisite)
            {
                _provider = provider;
                _prerequisite = prerequisite;
            }

            public Task<T> Create()
            {
                return _provider.GetValueAsync<T>(_prerequisite);
            }
        }

        private readonly InstanceContextKey _contextKey;

        private readonly IInstanceContextFactory _contextFactory;

        public ResolutionContextPrerequisiteProviderDecorator(InstanceContextKey contextKey, IInstanceContextFactory contextFactory, IPrerequisiteProviderDecorator inner)
            : base(inner)
        {
            Guard.ArgumentIsNotNull(contextFactory, "contextFactory", null);
            _contextKey = contextKey;
            _contextFactory = contextFactory;
        }

        public override Task<T> GetValueAsync<T>(BasePrerequisite prerequisite)
        {
            // The scope is captured at call time, so the context consulted is the one in the
            // calling thread's current scope. The lookup result decides between going through the
            // context and a plain pass-through to Inner.
            if (!_contextFactory.CaptureScope().TryGetContext(_contextKey, out IResolutionContext context))
            {
                return Inner.GetValueAsync<T>(prerequisite);
            }
            ValueTaskFactory<T> factory = new ValueTaskFactory<T>(Inner, prerequisite);
            return context.GetOrAddAsync(factory, prerequisite);
        }

        public override T GetValue<T>(BasePrerequisite prerequisite)
        {
            if (!_contextFactory.CaptureScope().TryGetContext(_contextKey, out IResolutionContext context))
            {
                return Inner.GetValue<T>(prerequisite);
            }
            ValueFactory<T> factory = new ValueFactory<T>(Inner, prerequisite);
            return context.GetOrAdd(factory, prerequisite);
        }
    }
}
