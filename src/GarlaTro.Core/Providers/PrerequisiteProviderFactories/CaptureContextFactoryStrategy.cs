/*
 * Creates values through a factory, optionally inside a captured instance-context scope. A
 * strategy built by the public constructor holds no scope, and its Create simply calls the
 * factory. Capture returns a new strategy holding a scope just created by the context factory, and
 * that strategy's Create opens a default scope around each factory call.
 */
using BrariVan.Common;
using GarlaTro.Contracts.InstanceContexts;

namespace GarlaTro.Core.Providers.PrerequisiteProviderFactories
{
    internal sealed class CaptureContextFactoryStrategy : IFactoryStrategy
    {
        private readonly IFactory<IInstanceContextScope> _contextFactory;

        private readonly IInstanceContextScope _scope;

        public CaptureContextFactoryStrategy(IFactory<IInstanceContextScope> contextFactory)
        {
            Guard.ArgumentIsNotNull(contextFactory, "contextFactory", null);
            _contextFactory = contextFactory;
        }

        /// <inheritdoc />
        public IFactoryStrategy Capture()
        {
            return new CaptureContextFactoryStrategy(_contextFactory, _contextFactory.Create());
        }

        /// <inheritdoc />
        public T Create<TFactory, T>(TFactory factory) where TFactory : IFactory<T>
        {
            Guard.ArgumentIsNotNull(factory, "factory", null);
            if (_scope == null)
            {
                return factory.Create();
            }
            // Each call begins the default scope on a fresh clone, so repeated Create calls do not
            // share one begun scope; the using disposes it once the value is made.
            using (_scope.Clone().BeginDefaultScope())
            {
                return factory.Create();
            }
        }

        private CaptureContextFactoryStrategy(IFactory<IInstanceContextScope> contextFactory, IInstanceContextScope scope)
        {
            Guard.ArgumentIsNotNull(scope, "scope", null);
            Guard.ArgumentIsNotNull(contextFactory, "contextFactory", null);
            _scope = scope;
            _contextFactory = contextFactory;
        }
    }
}
