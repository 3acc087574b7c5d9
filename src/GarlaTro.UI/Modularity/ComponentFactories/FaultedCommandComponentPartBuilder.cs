using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Common.Commands;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Modularity.Components;

namespace GarlaTro.UI.Modularity.ComponentFactories
{
    /// <summary>
    /// A <see cref="BaseCommandComponentPartBuilder"/> object that create a <see cref="FaultedCommand"/>
    /// to be associated with a <see cref="BaseUiComponent.Command"/>.
    /// </summary>
    public class FaultedCommandComponentPartBuilder
        : BaseCommandComponentPartBuilder
    {
        /// <summary>
        /// Cached once and shared by every instance, because the command returned never varies per
        /// component.
        /// </summary>
        private static readonly Task<ICommand> FaultedCommandTask = FaultedCommand.Default.FromValue<ICommand>();

        /// <summary>
        /// Creates the specified execution context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="component">The component.</param>
        protected override Task<ICommand> CreateCommandAsync(ComponentContext context, IUiComponent component)
        {
            return FaultedCommandTask;
        }
    }
}
