using System;
using System.Windows;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Windows;

namespace GarlaTro.UI.Commands
{
    /// <summary>
    /// This class represents a command to minimize a <see cref="IWindow"/> instance.
    /// </summary>
    public sealed class MinimizeComponentCommand<TComponent> : BaseComponentCommand<TComponent>
        where TComponent : class, IWindow, IViewButtonsComponentPart
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MinimizeComponentCommand{TComponent}"/> class.
        /// </summary>
        /// <param name="component">
        /// The <see cref="TComponent"/> instance.
        /// </param>
        public MinimizeComponentCommand(TComponent component)
            : base(component)
        {
            // The subscription is never removed, so the component keeps the command alive.
            component.ViewButtonsChanged += this.OnViewButtonsChanged;
        }

        /// <inheritdoc />
        public override void Execute(object parameter)
        {
            this.Component.WindowState = WindowState.Minimized;
        }

        /// <inheritdoc />
        public override bool CanExecute(object parameter) => this.Component.ViewButtons.HasFlag(ViewButtons.Minimize);

        /// <summary>
        /// Callback for <see cref="IViewButtonsComponentPart.ViewButtonsChanged"/>.
        /// </summary>
        private void OnViewButtonsChanged(object sender, EventArgs e)
        {
            this.OnCanExecuteChanged(EventArgs.Empty);
        }
    }
}
