/*
 * Base decorator for prerequisite provider proxies that forwards IsCompleted, GetValueAsync,
 * Complete and RegisterProviderTask to the wrapped proxy. Derived decorators override the virtual
 * members to add behaviour around each call.
 */
namespace GarlaTro.Core.Logging
{
    using System.Threading.Tasks;

    using GarlaTro.Contracts.Prerequisites;
    using GarlaTro.Core.Providers;

    internal abstract class BasePrerequisiteProviderProxyDecorator : BasePrerequisiteProviderDecorator, IPrerequisiteProviderDecoratorProxy
    {
        protected BasePrerequisiteProviderProxyDecorator(IPrerequisiteProviderDecoratorProxy inner)
            : base(inner)
        {
        }

        public bool IsCompleted
        {
            get
            {
                return Inner.IsCompleted;
            }
        }

        /// <summary>
        /// Hides the base Inner with the proxy type, and the cast relies on base.Inner being the
        /// proxy passed to the constructor.
        /// </summary>
        protected new IPrerequisiteProviderDecoratorProxy Inner
        {
            get
            {
                return (IPrerequisiteProviderDecoratorProxy)base.Inner;
            }
        }

        /// <summary>
        /// Returns the inner proxy's task unchanged.
        /// </summary>
        public virtual Task GetValueAsync(BasePrerequisite prerequisite)
        {
            return Inner.GetValueAsync(prerequisite);
        }

        public virtual void Complete()
        {
            Inner.Complete();
        }

        public virtual void RegisterProviderTask(Task<IPrerequisiteProviderDecorator> prerequisiteProviderTask)
        {
            Inner.RegisterProviderTask(prerequisiteProviderTask);
        }
    }
}
