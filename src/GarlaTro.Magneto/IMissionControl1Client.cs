namespace GarlaTro.Magneto {
    using BrariVan.Synapse.Client;
    using System;

    /// <summary>
    /// Client of mission control (application reference <c>GarlaTro.Magneto.MissionControl.1</c>); it hosts
    /// its actions through IMissionControl1ActionHost and calls none through this client.
    /// </summary>
    [Application("GarlaTro.Magneto.MissionControl.1")]
    [Implementation(typeof(MissionControl1Client))]
    public interface IMissionControl1Client : ISynapseClient, IDisposable {
    }
}
