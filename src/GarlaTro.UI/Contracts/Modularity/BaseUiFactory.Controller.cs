/*
 * Typed layer over the untyped factory. Every typed CreateAsync overload ends in the abstract
 * CreateControllerAsync. The untyped path inherited from the base class reaches that same method
 * through the sealed CreateComponentAsync, so a subclass writes one creation method. The overloads
 * are declared new, so which one runs depends on the static type the caller holds.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace GarlaTro.UI.Contracts.Modularity
{
    public abstract class BaseUiFactory<TController> : BaseUiFactory, IUiFactory<TController>
        where TController : class
    {
        /// <summary>
        /// Scheduler given to the continuation that turns the typed result into an IController.
        /// </summary>
        private readonly TaskScheduler _backgroundTaskScheduler;

        protected BaseUiFactory(UiKey factoryKey, TaskScheduler backgroundTaskScheduler)
            : base(factoryKey)
        {
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        protected abstract Task<TController> CreateControllerAsync(IUiFactoryComponentContext context);

        public new Task<TController> CreateAsync()
        {
            return CreateControllerAsync(new UiFactoryComponentContext());
        }

        public new Task<TController> CreateAsync(UiKey regionKey)
        {
            return CreateControllerAsync(new UiFactoryComponentContext { RegionKey = regionKey });
        }

        public new Task<TController> CreateAsync(IUiFactoryComponentContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");

            return CreateControllerAsync(context);
        }

        protected sealed override Task<IController> CreateComponentAsync(IUiFactoryComponentContext context)
        {
            // The continuation reads task.Result and casts it, so the created controller must
            // implement IController or the cast throws.
            return CreateControllerAsync(context)
                .ContinueSynchronouslyWith(task => (IController)task.Result, _backgroundTaskScheduler);
        }
    }
}
