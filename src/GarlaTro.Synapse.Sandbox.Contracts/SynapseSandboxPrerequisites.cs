using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Synapse.Sandbox.Contracts
{
    /// <summary>
    /// Prerequisites required by services to obtain resources.
    /// </summary>
    public enum SynapseSandboxPrerequisites
    {
        /// <summary>
        /// Provides an XML document containing a list of services.
        /// </summary>
        ServiceMap,

        /// <summary>
        /// Provides an XML document containing the services and their metadata.
        /// </summary>
        MetadataRepository,

        /// <summary>
        /// Provides notification that the sandbox (actually the web service) is running.
        /// </summary>
        ServerInitialized
    }
}
