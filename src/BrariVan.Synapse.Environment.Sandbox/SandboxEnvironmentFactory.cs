/*
 * Builds sandbox environments from a directory expected to hold ServiceMap.xml and
 * MetadataRepository.xml. Each constructor chains down to the four-argument one, which puts a
 * default in place of any null collaborator. Create hands the derived file paths and the stored
 * collaborators to a new SandboxEnvironment, so every environment from one factory shares the same
 * collaborator instances.
 */
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Environment.Environment;
using System.Collections.Specialized;
using System.IO;

namespace BrariVan.Synapse.Environment.Sandbox
{
    public sealed class SandboxEnvironmentFactory : IEnvironmentFactory
    {
        public const string MetadataDirectoryArgName = "MetadataDirectory";
        private readonly string _metadataDirectory;
        private readonly IApplicationControl _applicationControl;
        private readonly IIdentityProvider _identityProvider;
        private readonly IMultiMachineTransport _multiMachineTransport;

        /// <summary>
        /// A missing MetadataDirectory key yields null, which makes Path.Combine throw
        /// ArgumentNullException once the paths are read in Create.
        /// </summary>
        public SandboxEnvironmentFactory(NameValueCollection args) : this(args[MetadataDirectoryArgName])
        {
        }

        public SandboxEnvironmentFactory(string metadataDirectory) : this(metadataDirectory, null, null)
        {
        }

        /// <summary>
        /// Passes a null application control so that the default ApplicationControl is used.
        /// </summary>
        public SandboxEnvironmentFactory(string metadataDirectory, IIdentityProvider identityProvider, IMultiMachineTransport multiMachineTransport) : this(metadataDirectory, null, identityProvider, multiMachineTransport)
        {
        }

        public SandboxEnvironmentFactory(string metadataDirectory, IApplicationControl applicationControl, IIdentityProvider identityProvider, IMultiMachineTransport multiMachineTransport)
        {
            _metadataDirectory = metadataDirectory;
            _applicationControl = applicationControl ?? new ApplicationControl();
            _identityProvider = identityProvider ?? new DefaultIdentityProvider();
            _multiMachineTransport = multiMachineTransport ?? new SilentMultiMachineTransport();
        }

        /// <summary>
        /// The paths are derived on each read. For a directory named Config, the result joins
        /// Config and ServiceMap.xml with the platform separator.
        /// </summary>
        public string ServiceMapPath { get { return Path.Combine(_metadataDirectory, "ServiceMap.xml"); }}
        public string MetadataRepositoryPath { get { return Path.Combine(_metadataDirectory, "MetadataRepository.xml"); }}

        public IEnvironment Create()
        {
            var transport = _multiMachineTransport ?? new SilentMultiMachineTransport();
            var identProvider = _identityProvider ?? new DefaultIdentityProvider();
            var appControl = _applicationControl ?? new ApplicationControl();

            // Disposing any environment disposes the shared application control, which is the same
            // object later environments receive.
            return new SandboxEnvironment(ServiceMapPath, MetadataRepositoryPath, appControl, identProvider, transport);
        }
    }
}
