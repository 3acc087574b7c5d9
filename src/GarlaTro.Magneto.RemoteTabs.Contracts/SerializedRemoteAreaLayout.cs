/*
 * Pairs an area key with that area's serialized content layout string for data contract storage.
 * The fields are not readonly because ChangeAreaId can re-key a layout after construction, which
 * TabsDeduplicator does when it gives a tab a new id. The layout string never changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
	[Serializable]
	[DataContract(Namespace = "autobahn", Name = "AreaLayout")]
	[ImmutableObject(true)]
	public sealed class SerializedRemoteAreaLayout
	{
		public SerializedRemoteAreaLayout(UiKey areaId, string remoteWindowContentLayout)
		{
			_areaId = areaId;
			_remoteWindowContentLayout = remoteWindowContentLayout;
		}

		[DataMember(Name = "areaKey", IsRequired = true, Order = 0)]
		UiKey _areaId;
		[DataMember(Name = "remoteWindowContentLayout", IsRequired = true, Order = 3)]
		string _remoteWindowContentLayout;

		public UiKey AreaId { get { return _areaId; } }
		public string RemoteWindowContentLayout { get { return _remoteWindowContentLayout; } }

	    public void ChangeAreaId(UiKey newAreaId)
	    {
	        _areaId = newAreaId;
	    }
	}
}
