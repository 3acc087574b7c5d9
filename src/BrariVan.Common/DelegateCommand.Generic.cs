using System;

namespace BrariVan.Common
{
    /// <summary>
    /// Defines a delegate command which takes a type in it's methods.
    /// </summary>
    /// <typeparam name="T">The type taken for CanExecute- and Execute-methods.</typeparam>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand{T}"/>.
        /// </summary>
        /// <param name="executeMethod">The anonymous action to execute.</param>
        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, t => true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand{T}"/>.
        /// </summary>
        /// <param name="executeMethod">The anonymous action to execute.</param>
        /// <param name="canExecuteMethod">The anonymous function which determines whether the command can be executed.</param>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
            : base(o => executeMethod((T)o), o => canExecuteMethod((T)o))
        {
            // As in DelegateCommand, the base only sees non-null wrappers, so null delegates are
            // caught here. Each call casts the object parameter to T, so a parameter of another
            // type throws InvalidCastException when the command is called.
            Guard.ArgumentIsNotNull(executeMethod, "executeMethod");
            Guard.ArgumentIsNotNull(canExecuteMethod, "canExecuteMethod");

            var typeInfo = typeof(T);
            if (typeInfo.IsValueType)
            {
                // Value types are accepted only as Nullable<T>, because WPF may pass a null
                // parameter and casting null to a non-nullable value type throws. Example:
                // DelegateCommand<int> throws here, while DelegateCommand<int?> is accepted.
                if ((!typeInfo.IsGenericType) || (!typeof(Nullable<>).IsAssignableFrom(typeInfo.GetGenericTypeDefinition())))
                {
                    throw new InvalidCastException("Command type should support null value assignment.");
                }
            }
        }

        /// <summary>
        /// Returns a value whether the command can be executed.
        /// </summary>
        /// <param name="parameter">The type to use.</param>
        /// <returns>True if the command can be executed, false otherwise.</returns>
        public bool CanExecute(T parameter)
        {
            return base.CanExecute(parameter);
        }

        /// <summary>
        /// Try to executes the command.
        /// </summary>
        /// <param name="parameter">The type to use.</param>
        public void Execute(T parameter)
        {
            base.Execute(parameter);
        }
    }
}
