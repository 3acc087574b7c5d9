using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GarlaTro.Contracts.Configuration;
using GarlaTro.Contracts.Descriptors;

namespace GarlaTro.Contracts
{
    /// <summary>   Interface for pre-requisite repository bootstrapper. </summary>
    public interface IPrerequisiteRepositoryBootstrapper
    {
        /// <summary>
        /// Enables the full logging of this repository.
        /// </summary>
        /// <param name="loggingStreamFactory">
        /// The factory for getting a stream for logging.
        /// </param>
        /// <remarks>
        /// This method cannot be called after the repository is started.
        /// </remarks>
        void EnableFullLogging(Func<System.IO.Stream> loggingStreamFactory);

        /// <summary>
        /// Starts the repository from metadata providers alone, with no application configuration
        /// or descriptors. The returned controller is used to stop or close it.
        /// </summary>
        Task<IPrerequisiteRepositoryController> RunAsync(params IMetadataProvider[] metadataProviders);

        /// <summary>
        /// Configuration-based overload. Modules listed in the configurations contribute metadata
        /// alongside the explicit providers.
        /// </summary>
        Task<IPrerequisiteRepositoryController> RunAsync(
            IEnumerable<IApplicationConfiguration> applicationConfigurations,
            params IMetadataProvider[] metadataProviders);

        /// <summary>   Starts the repository asynchronously. </summary>
        ///
        /// <param name="applicationDescriptors">
        /// A params array providing metadata sources.
        /// </param>
        ///
        /// <returns>
        /// An awaitable <see cref="Task"/>.
        /// </returns>
        Task<IPrerequisiteRepositoryController> RunAsync(
            IEnumerable<IApplicationDescriptor> applicationDescriptors,
            params IMetadataProvider[] metadataProviders);
    }
}
