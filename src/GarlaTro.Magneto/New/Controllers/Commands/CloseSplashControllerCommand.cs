/*
 * Single-instance command without data that asks a controller visitor to close the splash.
 */
using BrariVan.Common;

namespace GarlaTro.Magneto.New.Controllers.Commands
{
    internal sealed class CloseSplashControllerCommand : ISplashControllerCommand
    {
        public static readonly CloseSplashControllerCommand Default = new CloseSplashControllerCommand();

        /// <summary>
        /// The private constructor makes Default the only instance.
        /// </summary>
        private CloseSplashControllerCommand()
        {
        }

        public void Accept(ISplashControllerCommandVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");
            visitor.Visit(this);
        }
    }
}
