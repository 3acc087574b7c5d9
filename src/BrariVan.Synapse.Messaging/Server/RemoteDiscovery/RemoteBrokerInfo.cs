/*
 * Immutable snapshot of one broker: its id, machine name, app instances and a version number that
 * RemoteBrokersMap compares to keep only the newest info for each broker.
 */
using System;
using System.Linq;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.RemoteDiscovery
{
    public class RemoteBrokerInfo : IRemoteBrokerInfo
    {
        #region Fields

        private readonly int _version;
        private readonly IApplicationInstanceReference[] _connectedApps;
        private readonly Guid _brokerId;
        private readonly string _machineName;

        #endregion

        #region Constructors and Destructors

        public RemoteBrokerInfo(Guid brokerId, string machineName, IApplicationInstanceReference[] connectedApps, int version)
        {
            _brokerId = brokerId;
            _machineName = machineName;
            _connectedApps = connectedApps;
            _version = version;
        }

        #endregion

        #region Public Properties

        public Guid BrokerId
        {
            get
            {
                return _brokerId;
            }
        }

        public string MachineName
        {
            get
            {
                return _machineName;
            }
        }

        public IApplicationInstanceReference[] ConnectedApps
        {
            get
            {
                // A null array from the constructor reads as empty, so callers and ToString can
                // enumerate without a null check.
                return _connectedApps ?? new IApplicationInstanceReference[0];
            }
        }

        public int Version
        {
            get
            {
                return _version;
            }
        }

        #endregion

        #region Public Methods and Operators

        public override string ToString()
        {
            // Multi-line layout: the header fields, then each app on its own line indented four
            // spaces; with no apps the last line holds only the indent.
            return string.Format("  BrokerId={0}, Version={1}, Machine={2}, Apps:\n    {3}", BrokerId, Version, MachineName, string.Join("\n    ", ConnectedApps.AsEnumerable()));
        }

        #endregion
    }
}
