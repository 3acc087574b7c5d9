using System;

namespace BrariVan.Common
{
    /// <summary>
    /// Provides a default basic command which internally uses the <see cref="DelegateCommandBase"/>.
    /// </summary>
    public class DelegateCommand : DelegateCommandBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand"/>.
        /// </summary>
        /// <param name="executeMethod">The anonymous action to execute.</param>
        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand"/>.
        /// </summary>
        /// <param name="executeMethod">The anonymous action to execute.</param>
        /// <param name="canExecuteMethod">The anonymous function which determines whether the command can be executed.</param>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(o => executeMethod(), o => canExecuteMethod())
        {
            // The base receives wrapping lambdas, which are never null, so only these checks
            // reject a null delegate. Without them, a null would fail only when it is invoked.
            Guard.ArgumentIsNotNull(executeMethod, "executeMethod");
            Guard.ArgumentIsNotNull(canExecuteMethod, "canExecuteMethod");
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        public void Execute()
        {
            // The wrapping lambdas ignore the parameter, so null is passed.
            base.Execute(null);
        }

        /// <summary>
        /// Returns a value whether the command can be executed.
        /// </summary>
        /// <returns>True if the command can be executed, false otherwise.</returns>
        public bool CanExecute()
        {
            return base.CanExecute(null);
        }
    }
}
