using System.Threading.Tasks;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace BrariVan.Shell.Contracts.Modularity
{
    /// <summary>
    /// Use this handler to implement an UI component handler which applies to a matching controller and carries additional parameter/content.
    /// </summary>
    /// <typeparam name="TController">
    /// The type of the Controller.
    /// </typeparam>
    /// <typeparam name="TContent">
    /// The type of the application payload.
    /// </typeparam>
    /// <typeparam name="TParameter">
    /// The type of the parameter provided to the factory.
    /// </typeparam>
    public abstract class BaseUiComponentContentHandler<TController, TContent, TParameter> : BaseUiComponentContentHandler<TController, TContent> 
        where TController : class, IController 
        where TContent : class
    {
        /// <summary>
        /// Handle the controller.
        /// </summary>
        /// <param name="context">the handler context.</param>
        /// <param name="controller">the handled controller.</param>
        /// <param name="content">the user-data that has been passed with the create request.</param>
        /// <param name="parameter">the parameter that has been used to select proper factory to build the component for this controller.</param>
        /// <returns>An awaitable object.</returns>
        protected abstract Task HandleAsync(IUiComponentHandlerContext context, TController controller, TContent content, TParameter parameter);

        /// <summary>
        /// Handle the controller.
        /// </summary>
        /// <param name="context">the handler context.</param>
        /// <param name="controller">the handled controller.</param>
        /// <param name="content">the user-data that has been passed with the create request.</param>
        /// <returns>An awaitable object.</returns>
        protected sealed override Task HandleAsync(IUiComponentHandlerContext context, TController controller, TContent content)
        {
            // The parameter is looked up only after content was found, so both must be present for
            // the four-argument overload to run.
            TParameter parameter;

            if (context.TryGetParameter(out parameter))
            {
                return HandleAsync(context, controller, content, parameter);
            }

            // A missing parameter is not an error; the task completes without calling the handler.
            return ThreadingExtensions.TrueTask;

        }

        /// <summary>
        /// Restore requires the parameter too; without it the restore hook is skipped.
        /// </summary>
        protected sealed override Task HandleIsRestoredAsync(IUiComponentHandlerContext context, TController controller, TContent content)
        {
            TParameter parameter;

            if (context.TryGetParameter(out parameter))
            {
                return HandleIsRestoredAsync(context, controller, content, parameter);
            }

            return ThreadingExtensions.TrueTask;
        }

        /// <summary>
        /// By default, nothing happens on restore.
        /// </summary>
        protected virtual Task HandleIsRestoredAsync(IUiComponentHandlerContext context, TController controller, TContent content, TParameter parameter)
        {
            return ThreadingExtensions.TrueTask;
        }
    }
}
