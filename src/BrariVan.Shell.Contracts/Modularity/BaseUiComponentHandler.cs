/*
 * Routes a UI component request to a handler typed by controller. HandleAsync checks the context,
 * looks up a controller of type TController, and picks the restore path or the normal path from
 * IsRestoredFromLayout. The content and parameter handler bases in this document seal both
 * protected hooks and add further lookups before calling their own overloads.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace BrariVan.Shell.Contracts.Modularity
{
    public abstract class BaseUiComponentHandler<TController> : IUiComponentHandler 
        where TController : class, IController
    {
        public Task HandleAsync(IUiComponentHandlerContext context)
        {
            Guard.ArgumentIsNotNull(context, "context");
            TController controller;

            // If the context has no controller of this type, the handler does not apply, so it
            // ends with TrueTask.
            if (context.TryGetController(out controller))
            {
                if (context.IsRestoredFromLayout)
                {
                    // This task is returned, so the caller waits for the restore work.
                    return HandleIsRestoredAsync(context, controller);
                } else {
                
                    return HandleAsync(context, controller);
                }
            }

            return ThreadingExtensions.TrueTask;
        }

        protected abstract Task HandleAsync(IUiComponentHandlerContext context, TController controller);

        protected virtual Task HandleIsRestoredAsync(IUiComponentHandlerContext context, TController controller)
        {
            return ThreadingExtensions.TrueTask;
        }
    }
}
