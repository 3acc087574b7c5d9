namespace GarlaTro.UI.Commands
{
    using System;
    using System.Windows.Input;
    using BrariVan.Common;

    /// <summary>
    /// <see cref="BaseComponentCommand{TComponent}"/> serves as a base class for all development commands in a Shell. The reason for having this class is
    /// to make an easy subsription for command availability changes.
    /// </summary>
    /// <typeparam name="TComponent">
    /// A component this command operates on.
    /// </typeparam>
    public abstract class BaseComponentCommand<TComponent> : ICommand
        where TComponent : class
    {
        /// <summary>
        /// See <see cref="Component"/>.
        /// </summary>
        private readonly TComponent _component;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseComponentCommand{TComponent}"/> class.
        /// </summary>
        /// <param name="component">
        /// See <see cref="Component"/>.
        /// </param>
        protected BaseComponentCommand(TComponent component)
        {
            // Every command needs its component. Derived commands read Component in Execute and
            // CanExecute without null checks.
            Guard.ArgumentIsNotNull(component, nameof(component));
            _component = component;
        }

        /// <inheritdoc />
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Gets the instance of corresponding component.
        /// </summary>
        public TComponent Component => _component;

        /// <inheritdoc />
        public abstract void Execute(object parameter);

        /// <inheritdoc />
        public abstract bool CanExecute(object parameter);

        /// <summary>
        /// Raises the <see cref="CanExecuteChanged"/> event.
        /// </summary>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        protected virtual void OnCanExecuteChanged(EventArgs e)
        {
            // The event is raised synchronously on the caller's thread. Handlers that touch WPF
            // elements depend on the caller being on the right thread.
            this.CanExecuteChanged?.Invoke(this, e);
        }
    }
}
