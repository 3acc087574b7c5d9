/*
 * Gives the generic awaitable command a parameterless form: each constructor wraps the
 * Task-returning delegate, and the optional predicate, in lambdas that discard the object
 * parameter.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.UI.Common.Commands;

namespace BrariVan.Toolbar.Login.UI
{
    public class AwaitableActionCommand : AwaitableActionCommand<object>
    {
        public AwaitableActionCommand(Func<Task> executeMethod) : base(o => executeMethod())
        {
        }

        public AwaitableActionCommand(Func<Task> executeMethod, Func<bool> canExecuteMethod) : base(o => executeMethod(), o => canExecuteMethod())
        {
        }
    }
}
