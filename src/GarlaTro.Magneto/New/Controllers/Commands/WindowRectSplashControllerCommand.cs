/*
 * Carries a requested window rectangle, size and position together, to the controller visitor.
 */
using System.Windows;
using BrariVan.Common;

namespace GarlaTro.Magneto.New.Controllers.Commands
{
    internal sealed class WindowRectSplashControllerCommand : ISplashControllerCommand
    {
        public WindowRectSplashControllerCommand(Rect rect)
        {
            this.Rect = rect;
        }

        public Rect Rect { get; private set; }

        public void Accept(ISplashControllerCommandVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");
            visitor.Visit(this);
        }
    }
}
