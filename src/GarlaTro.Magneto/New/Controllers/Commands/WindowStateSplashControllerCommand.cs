/*
 * Carries a requested window state to the controller visitor; unlike the internal state event, the
 * state here has a private setter.
 */
using System.Windows;
using BrariVan.Common;

namespace GarlaTro.Magneto.New.Controllers.Commands
{
    internal sealed class WindowStateSplashControllerCommand : ISplashControllerCommand
    {
        public WindowStateSplashControllerCommand(WindowState windowState)
        {
            this.WindowState = windowState;
        }

        public WindowState WindowState { get; private set; }

        public void Accept(ISplashControllerCommandVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");
            visitor.Visit(this);
        }
    }
}
