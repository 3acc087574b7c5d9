namespace GarlaTro.Magneto {
    using BrariVan.Synapse.Client;
    using System;

    /// <summary>
    /// The Synapse client of mission control version 1 (application GarlaTro.Magneto.MissionControl.1),
    /// as its generated client and config name it. Mission control calls no other application
    /// through it: it only hosts IMissionControl1ActionHost.
    /// </summary>
    [Application("GarlaTro.Magneto.MissionControl.1")]
    [Implementation(typeof(MissionControl1Client))]
    public interface IMissionControl1Client : ISynapseClient, IDisposable {
    }
}
