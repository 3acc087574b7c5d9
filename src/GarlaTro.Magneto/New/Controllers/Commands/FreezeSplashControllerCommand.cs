/*
 * Single-instance command without data that asks a controller visitor to freeze the splash.
 */
using BrariVan.Common;

namespace GarlaTro.Magneto.New.Controllers.Commands
{
    internal sealed class FreezeSplashControllerCommand : ISplashControllerCommand
    {
        public static readonly FreezeSplashControllerCommand Default = new FreezeSplashControllerCommand();

        /// <summary>
        /// The private constructor makes Default the only instance.
        /// </summary>
        private FreezeSplashControllerCommand()
        {
        }

        public void Accept(ISplashControllerCommandVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");
            visitor.Visit(this);
        }
    }
}
