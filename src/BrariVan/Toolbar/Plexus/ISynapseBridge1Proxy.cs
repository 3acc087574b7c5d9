using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse;
using BrariVan.Synapse.Client;
using BrariVan.Toolbar;

namespace BrariVan.Toolbar.Plexus {
    /// <summary>
    /// Represents a communication proxy to the 'BrariVan.Toolbar.Plexus.SynapseBridge.1' application.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public interface ISynapseBridge1Proxy {
        /// <summary>
        /// Gets the identifier of the application instance this proxy represents.
        /// </summary>
        int InstanceId {
            get; 
        }

        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LaunchApplication.4' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="BrariVan.Toolbar.ApplicationLaunchRequestMessage2"/> to send.</param>
        /// <returns>A <see cref="Task<ApplicationLaunchResponseMessage2>"/> that represents the result of the operation.</returns>
        Task<ApplicationLaunchResponseMessage2> LaunchApplication4(ApplicationLaunchRequestMessage2 message);

        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LaunchApplication.4' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="BrariVan.Toolbar.ApplicationLaunchRequestMessage2"/> to send.</param>
        /// <param name="timeout">The timeout to observe while waiting for the task to complete.</param>
        /// <returns>A <see cref="Task<ApplicationLaunchResponseMessage2>"/> that represents the result of the operation.</returns>
        Task<ApplicationLaunchResponseMessage2> LaunchApplication4(ApplicationLaunchRequestMessage2 message, TimeSpan timeout);

        /// <summary>
        /// Asynchronously invokes the 'BrariVan.Toolbar.LaunchApplication.4' command exposed by the application.
        /// </summary>
        /// <param name="message">The <see cref="BrariVan.Toolbar.ApplicationLaunchRequestMessage2"/> to send.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> that governs the operation.</param>
        /// <returns>A <see cref="Task<ApplicationLaunchResponseMessage2>"/> that represents the result of the operation.</returns>
        Task<ApplicationLaunchResponseMessage2> LaunchApplication4(ApplicationLaunchRequestMessage2 message, CancellationToken cancellationToken);

        /// <summary>
        /// Indicates whether or not it's currently possible to invoke 'BrariVan.Toolbar.LaunchApplication.4'.
        /// </summary>
        /// <returns>True if the action can be invoked, false otherwise.</returns>
        Task<bool> CanInvokeLaunchApplication4();
    }
}
