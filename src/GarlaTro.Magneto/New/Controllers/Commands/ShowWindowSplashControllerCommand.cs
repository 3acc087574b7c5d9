/*
 * Single-instance command without data that asks a controller visitor to show the splash window.
 */
using BrariVan.Common;

namespace GarlaTro.Magneto.New.Controllers.Commands
{
    internal sealed class ShowWindowSplashControllerCommand : ISplashControllerCommand
    {
        public static readonly ShowWindowSplashControllerCommand Default = new ShowWindowSplashControllerCommand();

        /// <summary>
        /// The private constructor makes Default the only instance.
        /// </summary>
        private ShowWindowSplashControllerCommand()
        {
        }

        public void Accept(ISplashControllerCommandVisitor visitor)
        {
            Guard.ArgumentIsNotNull(visitor, "visitor");
            visitor.Visit(this);
        }
    }
}
