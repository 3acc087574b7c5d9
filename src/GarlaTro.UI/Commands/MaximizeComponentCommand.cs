using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using System;
using System.Windows;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.UI.Windows;

namespace GarlaTro.UI.Commands
{
    /// <summary>
    /// This class defines the 'maximize' command for a window and toggles window state between maximized and normal states.
    /// </summary>
    public sealed class MaximizeComponentCommand<TComponent> : BaseComponentCommand<TComponent>
        where TComponent : class, IWindow, IControlledSizeComponentController, IViewButtonsComponentPart
    {
        /// <summary>
        /// The size to content mode to restore when the window leaves the maximized state.
        /// </summary>
        private SizeToContent _originalSizeToContent;

        /// <summary>
        /// Initializes a new instance of the <see cref="MaximizeComponentCommand{TComponent}"/> class.
        /// </summary>
        /// <param name="component">
        /// The <see cref="TComponent"/> instance.
        /// </param>
        public MaximizeComponentCommand(TComponent component)
        : base(component)
        {
            // This captures the starting mode, so a first Execute from Maximized restores what the
            // window had when the command was created.
            this._originalSizeToContent = this.Component.SizeToContent;
            component.ViewButtonsChanged += this.OnViewButtonsChanged;
        }

        /// <inheritdoc />
        public override void Execute(object parameter)
        {
            switch (this.Component.WindowState)
            {
                case WindowState.Normal:
                case WindowState.Minimized:
                    // The current mode is captured on each maximize, so a later restore returns to
                    // the mode in effect just before maximizing.
                    this._originalSizeToContent = this.Component.SizeToContent;
                    // SizeToContent is switched to Manual before maximizing, so the content does
                    // not drive the window size while it is maximized.
                    this.Component.SizeToContent = SizeToContent.Manual;
                    this.Component.WindowState = WindowState.Maximized;
                    break;
                case WindowState.Maximized:
                    // The window is set back to Normal before the saved mode is reapplied, so
                    // sizing to content happens on the normal window.
                    this.Component.WindowState = WindowState.Normal;
                    this.Component.SizeToContent = this._originalSizeToContent;
                    break;
            }
        }

        /// <inheritdoc />
        public override bool CanExecute(object parameter) => this.Component.ViewButtons.HasFlag(ViewButtons.Maximize);

        /// <summary>
        /// Callback for <see cref="IViewButtonsComponentPart.ViewButtonsChanged"/>.
        /// </summary>
        private void OnViewButtonsChanged(object sender, EventArgs e)
        {
            this.OnCanExecuteChanged(EventArgs.Empty);
        }
    }
}
