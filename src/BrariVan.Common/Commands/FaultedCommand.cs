using System;
using System.Windows.Input;

namespace BrariVan.Common.Commands
{
    /// <summary>
    /// An implementation of <see cref="ICommand"/> that never executes.
    /// </summary>
    public sealed class FaultedCommand : ICommand
    {
        /// <summary>
        /// Defines the method to be called when the command is invoked. Contract is implicitly defined by XAML bindings.
        /// </summary>
        /// <param name="parameter">
        /// Data used by the command.  If the command does not require data to be passed,
        /// this object can be set to null.
        /// </param>
        /// <returns>
        /// True if this command can be executed; otherwise, false.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            // Always false, so bound controls stay disabled and Execute is never meant to run.
            return false;
        }

        /// <summary>
        /// Defines the method to be called when the command is invoked. Contract is implicitly defined by XAML bindings.
        /// </summary>
        /// <param name="parameter">
        /// Data used by the command.  If the command does not require data to be passed,
        /// this object can be set to null.
        /// </param>
        public void Execute(object parameter)
        {
            // Do nothing - because this command cannot execute.
        }

        /// <summary>
        /// 判断命令有效性发生了变化
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers are neither stored nor raised, because the state never changes. Subscribers
            // are not kept alive by this command.
            add { }
            remove { }
        }

        /// <summary>
        /// The null command instance.
        /// </summary>
        public static readonly ICommand Default = new FaultedCommand();
    }
}
