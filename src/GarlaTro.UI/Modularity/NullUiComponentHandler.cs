/*
 * A do-nothing IUiComponentHandler, shared as a single instance, whose HandleAsync ignores its
 * context.
 */
using System.Threading.Tasks;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.UI.Modularity
{
    internal sealed class NullUiComponentHandler : IUiComponentHandler
    {
        private static readonly NullUiComponentHandler Instance = new NullUiComponentHandler( );

        /// <summary>
        /// The private constructor keeps Default as the only instance.
        /// </summary>
        private NullUiComponentHandler( )
        {
        }

        public static NullUiComponentHandler Default
        {
            get { return Instance; }
        }

        public Task HandleAsync( IUiComponentHandlerContext context )
        {
            // Hands back the shared ThreadingExtensions.TrueTask instead of allocating a task per
            // call.
            return ThreadingExtensions.TrueTask;
        }
    }
}
