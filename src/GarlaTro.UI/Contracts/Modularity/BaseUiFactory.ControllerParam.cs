/*
 * Adds a creation parameter: each CreateAsync overload here passes its TParam to the abstract
 * two-argument CreateControllerAsync. The inherited one-argument method is sealed to forward
 * default(TParam), so parameterless and untyped calls still reach the same subclass method, with
 * null for a reference TParam or 0 for an int.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.UI.Contracts.Modularity
{
    public abstract class BaseUiFactory<TController, TParam> : BaseUiFactory<TController>, IUiFactory<TController, TParam>
        where TController : class
    {
        protected BaseUiFactory(UiKey factoryKey, TaskScheduler backgroundTaskScheduler) : base(factoryKey, backgroundTaskScheduler)
        {
        }

        protected abstract Task<TController> CreateControllerAsync(IUiFactoryComponentContext context, TParam param);

        public Task<TController> CreateAsync(TParam param)
        {
            return CreateControllerAsync(new UiFactoryComponentContext(), param);
        }

        public Task<TController> CreateAsync(TParam param, UiKey regionKey)
        {
            return CreateControllerAsync(new UiFactoryComponentContext
            {
                RegionKey = regionKey
            }, param);
        }

        public Task<TController> CreateAsync(TParam param, IUiFactoryComponentContext context)
        {
            // Only this overload takes a caller's context and checks it for null; the other two
            // build a fresh one.
            Guard.ArgumentIsNotNull(context, "context");

            return CreateControllerAsync(context, param);
        }

        protected sealed override Task<TController> CreateControllerAsync(IUiFactoryComponentContext context)
        {
            return CreateControllerAsync(context, default(TParam));
        }
    }
}
