/*
 * Carries a requested window size to the controller visitor; the size is fixed once the command is
 * built.
 */
using System.Windows;
using BrariVan.Common;

namespace GarlaTro.Magneto.New.Controllers.Commands
{
    internal sealed class WindowSizeSplashControllerCommand : ISplashControllerCommand
    {
        public WindowSizeSplashControllerCommand(Size size)
        {
            this.Size = size;
        }

        public Size Size { get; private set; }

        public void Accept(ISplashControllerCommandVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");
            visitor.Visit(this);
        }
    }
}
