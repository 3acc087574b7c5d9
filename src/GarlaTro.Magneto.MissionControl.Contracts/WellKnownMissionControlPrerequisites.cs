/*
 * Static prerequisite keys for Mission Control: the default toolbar bundle settings and a flag
 * that the ambassador Synapse client is initialized.
 */
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public static class WellKnownMissionControlPrerequisites
    {
        public static readonly Prerequisite<ToolbarApplicationBundleSettings> DefaultToolbarApplicationBundleSettings = new Prerequisite<ToolbarApplicationBundleSettings>();
        /// <summary>
        /// Typed Prerequisite&lt;bool&gt; but built as a Permission keyed by the private enum, so
        /// only this class can name that key.
        /// </summary>
        public static readonly Prerequisite<bool> MissionControlForAmbassadorSynapseClientInitialized = new Permission<PermissionType>(PermissionType.MissionControlForAmbassadorSynapseClientInitialized);
        
        private enum PermissionType
        {
            MissionControlForAmbassadorSynapseClientInitialized
        }
    }
}
