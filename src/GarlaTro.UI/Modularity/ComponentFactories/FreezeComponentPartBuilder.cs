using System.Threading.Tasks;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Modularity.Components;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    /// <summary>
    ///     Freezes the <see cref="BaseUiComponent"/> object so that no changes
    ///     could be made to it after. In fact the process method retrieves
    ///     the <see cref="BaseUiComponent"/> object and calls <see cref="BaseUiComponent.Freeze"/>
    ///     method.
    /// </summary>
    public sealed class FreezeComponentPartBuilder
        : BaseComponentPartBuilder
    {
        /// <summary>
        ///     Process the <see cref="BaseUiComponent" /> by freezing it.
        /// </summary>
        /// <param name="context">The component creation context.</param>
        /// <param name="component">The <see cref="BaseUiComponent"/>.</param>
        /// <returns>
        ///     A <see cref="T:System.Threading.Tasks.Task" /> that represents the asynchronous operation.
        /// </returns>
        protected override Task<IPostCreateComponentStep> ProcessAsync(ComponentContext context,
                                                                       IUiComponent component)
        {
            // Only BaseUiComponent supports freezing; any other IUiComponent makes this step fault
            // without changing the component.
            var baseComponent = component as BaseUiComponent;

            if (baseComponent != null)
            {
                baseComponent.Freeze();

                return SucceededStepTask;
            }

            return FaultedStepTask;
        }
    }
}
