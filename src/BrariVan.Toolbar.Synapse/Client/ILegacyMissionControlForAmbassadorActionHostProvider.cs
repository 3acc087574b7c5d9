using GarlaTro.Magneto;

namespace BrariVan.Toolbar.Synapse.Client
{
    /// <summary>
    /// Provider to retrieve a Synapse action host for the MissionControl for Ambassador action host.
    /// </summary>
    public interface ILegacyMissionControlForAmbassadorActionHostProvider
    {
        /// <summary>
        /// Gets the synapse action host for the MissionControl for Ambassador interface.
        /// </summary>
        IMissionControlForAmbassador1ActionHost MissionControlForAmbassadorActionHost { get; }
    }
}
