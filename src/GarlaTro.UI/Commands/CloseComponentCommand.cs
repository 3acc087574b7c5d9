using System;
using System.Windows.Input;
using Common.Logging;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Utility;

namespace GarlaTro.UI.Commands
{
    /// <summary>
    /// To be executed to close a corresponding component.
    /// </summary>
    public sealed class CloseComponentCommand : BaseComponentCommand<ICloseComponentPart>
    {
        /// <summary>
        /// Used only to trace forced closes.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger<CloseComponentCommand>();
        /// <summary>
        /// A <see cref="IKeyboardService"/> instance. Used to determine whether we need a force close.
        /// </summary>
        private readonly IKeyboardService _keyboardService;

        /// <summary>
        /// Initializes a new instance of the <see cref="CloseComponentCommand"/> class.
        /// </summary>
        /// <param name="component">
        /// A corresponding component abstraction.
        /// </param>
        /// <param name="keyboardService">
        /// The <see cref="IKeyboardService"/> instance. Used to determine whether we need a force close.
        /// </param>
        public CloseComponentCommand(
            ICloseComponentPart component,
            IKeyboardService keyboardService)
            : base(component)
        {
            _keyboardService = keyboardService;
            // The command listens to the component's own closability, so UI bound to CanExecute
            // refreshes when it changes. The handler is never removed, so the component keeps the
            // command alive.
            component.CanBeClosedChanged += this.OnCanBeClosedChanged;
        }

        /// <inheritdoc />
        public override void Execute(object parameter)
        {
            //There are special cases when a component cannot be closed and we need to close it by force
            if (_keyboardService.Modifiers == ModifierKeys.Shift && Component is IForceCloseController forceCloseController)
            {
                Log.Debug($"{nameof(CloseComponentCommand)} called while Shift is held down. Force-closing {Component?.GetType().Name}");
                forceCloseController.ForceClose();
                return;
            }

            // The normal close goes through the component, which may refuse while CanBeClosed is
            // false.
            Component.Close();
        }

        /// <inheritdoc />
        public override bool CanExecute(object parameter) => Component.CanBeClosed;

        /// <summary>
        /// Callback method for <see cref="ICloseComponentPart.CanBeClosedChanged"/> event.
        /// </summary>
        private void OnCanBeClosedChanged(object sender, EventArgs e)
        {
            this.OnCanExecuteChanged(EventArgs.Empty);
        }
    }
}
