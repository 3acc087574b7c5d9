/*
 * Root of the factory hierarchy: it holds the factory key and offers three ways to create a
 * controller, each ending in the abstract CreateComponentAsync. The parameterless overload passes
 * an empty context and the region overload a context with only RegionKey set. The third passes the
 * caller's context after a null check.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace GarlaTro.UI.Contracts.Modularity
{
    public abstract class BaseUiFactory : IUiFactory
    {
        private readonly UiKey _factoryKey;

        protected BaseUiFactory(UiKey factoryKey)
        {
            _factoryKey = factoryKey;
        }

        public UiKey FactoryKey
        {
            get { return _factoryKey; }
        }

        public Task<IController> CreateAsync()
        {
            return CreateComponentAsync(new UiFactoryComponentContext());
        }

        public Task<IController> CreateAsync(UiKey regionKey)
        {
            return CreateComponentAsync(new UiFactoryComponentContext { RegionKey = regionKey });
        }

        public Task<IController> CreateAsync(IUiFactoryComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            return CreateComponentAsync(context);
        }

        protected abstract Task<IController> CreateComponentAsync(IUiFactoryComponentContext context);
    }
}
