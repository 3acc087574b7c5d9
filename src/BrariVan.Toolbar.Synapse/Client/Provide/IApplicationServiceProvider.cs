using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Synapse.Client.Provide
{
    /// <summary>
    /// Provider interface for ApplicationService
    /// </summary>
    public interface IApplicationServiceProvider
    {
        /// <summary>
        /// Launches an application
        /// </summary>
        /// <param name="request">The application launch request</param>
        /// <param name="interopReferer">The requestor of interop message</param>
        /// <returns>The response</returns>
        Task<ApplicationLaunchResponseDto> LaunchApplication(ApplicationLaunchRequestDto request, InteropRequestSource interopReferer);

        /// <summary>
        /// Determines whether the specified application is running.
        /// </summary>
        /// <param name="appKey">The application key.</param>
        /// <returns>if the specified application is running; otherwise <c>false</c>.</returns>
        Task<bool> IsApplicationRunning(string appKey);

        /// <summary>
        /// Determines whether the specified application is running.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns>if the specified application is running; otherwise <c>false</c>.</returns>
        bool IsApplicationRunning(IsApplicationRunningRequestDto request);

        /// <summary>
        /// Returns a list of all the available non-virtual applications.
        /// </summary>
        /// <returns>All available non-virtual applications.</returns>
        Task<string[]> GetAvailableApplications();

        /// <summary>
        /// Gets the application version update stream.
        /// </summary>
        /// <param name="appKey">The application key.</param>
        /// <returns>A stream with the application version updates to broadcast.</returns>
        IObservable<string> GetApplicationVersionUpdates(string appKey);
    }
}
