/*
 * Wraps another bootstrapper and adds a fixed set of metadata providers ahead of whatever
 * providers each RunAsync call passes, then forwards the call; EnableFullLogging and all other
 * arguments reach the wrapped bootstrapper unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Configuration;
using GarlaTro.Contracts.Descriptors;

namespace GarlaTro.Core
{
    public sealed class PrerequisiteRepositoryBootstrapperDecorator : IPrerequisiteRepositoryBootstrapper
    {
        private readonly IPrerequisiteRepositoryBootstrapper _bootstrapper;
        /// <summary>
        /// Set once in the constructor and kept as the passed array, with no copy, so every call
        /// uses these providers.
        /// </summary>
        private readonly IMetadataProvider[] _providers;

        public PrerequisiteRepositoryBootstrapperDecorator(IPrerequisiteRepositoryBootstrapper bootstrapper, params IMetadataProvider[] providers)
        {
            Guard.ArgumentIsNotNull(bootstrapper, "bootstrapper");
            Guard.ArgumentIsNotNull(providers, "providers");

            _bootstrapper = bootstrapper;
            _providers = providers;
        }

        public void EnableFullLogging(Func<Stream> loggingStreamFactory)
        {
            // No null check here; the wrapped bootstrapper does its own argument checks.
            _bootstrapper.EnableFullLogging(loggingStreamFactory);
        }

        public Task<IPrerequisiteRepositoryController> RunAsync(params IMetadataProvider[] metadataProviders)
        {
            var providers = CreateMetadataProviders(metadataProviders);
            return _bootstrapper.RunAsync(providers);
        }

        public Task<IPrerequisiteRepositoryController> RunAsync(IEnumerable<IApplicationConfiguration> applicationConfigurations, params IMetadataProvider[] metadataProviders)
        {
            var providers = CreateMetadataProviders(metadataProviders);
            return _bootstrapper.RunAsync(applicationConfigurations, providers);
        }

        public Task<IPrerequisiteRepositoryController> RunAsync(IEnumerable<IApplicationDescriptor> applicationDescriptors, params IMetadataProvider[] metadataProviders)
        {
            var providers = CreateMetadataProviders(metadataProviders);
            return _bootstrapper.RunAsync(applicationDescriptors, providers);
        }

        /// <summary>
        /// With no extra providers, the stored array itself is returned. Otherwise a new array
        /// holds the stored providers first and the call's providers after them: with two stored
        /// and one passed, the result has length 3 and the passed provider sits at index 2.
        /// </summary>
        private IMetadataProvider[] CreateMetadataProviders(IMetadataProvider[] metadataProviders)
        {
            if (metadataProviders.Length == 0)
                return _providers;
            var providers = new IMetadataProvider[_providers.Length + metadataProviders.Length];
            Array.Copy(_providers, providers, _providers.Length);
            Array.Copy(metadataProviders, 0, providers, _providers.Length, metadataProviders.Length);
            return providers;
        }
    }
}
