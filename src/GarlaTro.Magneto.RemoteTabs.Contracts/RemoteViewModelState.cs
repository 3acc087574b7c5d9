/*
 * Immutable record of one remote view's ids, content keys, owning app instance, title and icon,
 * for DataContractSerializer. Values come in only through the constructor and are read back
 * through get-only properties. The serializer writes the readonly fields directly, in the fixed
 * Order and under the given Name strings.
 */
using System;
using System.Runtime.Serialization;

using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
	[DataContract(Name = "RemoteViewModelState", Namespace = "GarlaTro.Magneto.RemoteTabs")]
	public sealed class RemoteViewModelState
	{
        /// <summary>
        /// The parameter order differs from the field order, so positional callers must match
        /// arguments to this signature. iconBytes is stored as the same array, not a copy.
        /// </summary>
        public RemoteViewModelState(UiKey remoteViewId, UiKey remoteAreaId, UiKey remoteContentKey, UiKey remoteContentFactoryKey, UiKey remoteWindowCorrelationId, BrariVan.Common.Container<String> remoteAppInstanceId, string title, byte[] iconBytes)
        {
            _remoteViewId = remoteViewId;
            _remoteWindowCorrelationId = remoteWindowCorrelationId;
            _remoteContentKey = remoteContentKey;
            _remoteContentFactoryKey = remoteContentFactoryKey;
            _remoteAppInstanceId = remoteAppInstanceId;
            _title = title;
            _icon = iconBytes;

            _remoteAreaId = remoteAreaId;
        }

        [DataMember(Name = "RemoteViewId", IsRequired = true, Order = 0)]
		readonly UiKey _remoteViewId;
		[DataMember(Name = "RemoteContentKey", IsRequired = true, Order = 1)]
		readonly UiKey _remoteContentKey;
		[DataMember(Name = "RemoteContentFactoryKey", IsRequired = true, Order = 2)]
		readonly UiKey _remoteContentFactoryKey;
		/// <summary>
		/// The wire name is the Name string, not the field name, so it must stay spelled exactly as
		/// here for existing data to keep binding.
		/// </summary>
		[DataMember(Name = "RemoteWindowCorerelationId", IsRequired = true, Order = 3)]
		readonly UiKey _remoteWindowCorrelationId;
		[DataMember(Name = "RemoteAppInstanceId", IsRequired = true, Order = 4)]
		readonly BrariVan.Common.Container<String> _remoteAppInstanceId;
        [DataMember(Name = "Title", IsRequired = true, Order = 5)]
        readonly String _title;
        [DataMember(Name = "Icon", IsRequired = true, Order = 6)]
        readonly byte[] _icon;
        /// <summary>
        /// Not required, so data lacking this member still deserializes.
        /// </summary>
        [DataMember(Name = "RemoteAreaId", IsRequired = false, Order = 7)]
        readonly UiKey _remoteAreaId;

        public UiKey RemoteViewId { get { return _remoteViewId; } }
		public UiKey RemoteContentKey { get { return _remoteContentKey; } }
		public UiKey RemoteContentFactoryKey { get { return _remoteContentFactoryKey; } }
		public UiKey RemoteWindowCorrelationId { get { return _remoteWindowCorrelationId; } }
		public BrariVan.Common.Container<String> RemoteAppInstanceId { get { return _remoteAppInstanceId; } }
        public String Title { get { return _title; } }
        public byte[] Icon { get { return _icon; } }
        /// <summary>
        /// An empty area id means the window correlation id doubles as the area id.
        /// </summary>
        public UiKey RemoteAreaId { get { return (_remoteAreaId.IsEmpty ? _remoteWindowCorrelationId : _remoteAreaId); } }
    }
}
