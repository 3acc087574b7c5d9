/*
 * Exposes three static prerequisite instances keyed by SynapseSandboxPrerequisites values, two
 * carrying strings and one a boolean, all created with the Shareable option.
 */
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Synapse.Sandbox.Contracts
{
    /// <summary>
    /// Pre-built prerequisites for well-known services.
    /// </summary>
    public static class WellKnownSynapseSandboxPrerequisites
    {
        /// <summary>
        /// Static readonly, so all callers reference this one instance.
        /// </summary>
        public static readonly Prerequisite<string> ServiceMapXml = new KeyedPrerequisite<SynapseSandboxPrerequisites, string>(
            SynapseSandboxPrerequisites.ServiceMap,
            PrerequisiteOptions.Shareable);

        public static readonly Prerequisite<string> MetadataRepositoryXml = new KeyedPrerequisite<SynapseSandboxPrerequisites, string>(
            SynapseSandboxPrerequisites.MetadataRepository,
            PrerequisiteOptions.Shareable);

        /// <summary>
        /// Built as a Permission over the enum yet typed as Prerequisite&lt;bool&gt;, unlike the
        /// keyed string ones.
        /// </summary>
        public static readonly Prerequisite<bool> ServerInitialized = new Permission<SynapseSandboxPrerequisites>(
            SynapseSandboxPrerequisites.ServerInitialized,
            PrerequisiteOptions.Shareable);
    }
}
