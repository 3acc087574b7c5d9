/*
 * Carries a requested window position to the controller visitor; the point is fixed once the
 * command is built.
 */
using System.Windows;
using BrariVan.Common;

namespace GarlaTro.Magneto.New.Controllers.Commands
{
    internal sealed class WindowPositionSplashControllerCommand : ISplashControllerCommand
    {
        public WindowPositionSplashControllerCommand(Point point)
        {
            this.Point = point;
        }

        public Point Point { get; private set; }

        public void Accept(ISplashControllerCommandVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");
            visitor.Visit(this);
        }
    }
}
