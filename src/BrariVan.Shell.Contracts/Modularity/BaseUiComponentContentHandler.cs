using System.Threading.Tasks;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace BrariVan.Shell.Contracts.Modularity
{
    /// <summary>
    /// Use this handler to implement an UI component handler which applies to a matching controller and carries additional content.
    /// </summary>
    /// <typeparam name="TController">
    /// The type of the Controller.
    /// </typeparam>
    /// <typeparam name="TContent">
    /// The type of the application payload.
    /// </typeparam>
    public abstract class BaseUiComponentContentHandler<TController, TContent> : BaseUiComponentHandler<TController>
        where TController : class, IController
        where TContent : class
    {
        /// <summary>
        /// Handle the controller.
        /// </summary>
        /// <param name="context">the handler context.</param>
        /// <param name="controller">the controller instance to handle.</param>
        /// <param name="content">the user-data that has been passed with the create request.</param>
        /// <returns>An awaitable object.</returns>
        protected abstract Task HandleAsync(IUiComponentHandlerContext context, TController controller, TContent content);

        /// <summary>
        /// Handle the controller.
        /// </summary>
        /// <param name="context">the handler context.</param>
        /// <param name="controller">the controller instance to handle.</param>
        /// <returns>An awaitable object.</returns>
        protected sealed override Task HandleAsync(IUiComponentHandlerContext context, TController controller)
        {
            // Content is optional; without it the call completes with nothing done.
            TContent content;

            if (context.TryGetContent(out content))
            {
                return HandleAsync(context, controller, content);
            }

            // Completes without error when no TContent is present in the context.
            return ThreadingExtensions.TrueTask;
        }

        /// <summary>
        /// Restore works like HandleAsync; without content the restore hook is not called.
        /// </summary>
        protected sealed override Task HandleIsRestoredAsync(IUiComponentHandlerContext context, TController controller)
        {
            TContent content;

            if (context.TryGetContent(out content))
            {
                return HandleIsRestoredAsync(context, controller, content);
            }

            return ThreadingExtensions.TrueTask;
        }

        /// <summary>
        /// By default, nothing happens on restore.
        /// </summary>
        protected virtual Task HandleIsRestoredAsync(IUiComponentHandlerContext context, TController controller, TContent content)
        {
            return ThreadingExtensions.TrueTask;
        }
    }
}
