/*
 * Data contract describing a remote view to register: its process, ids, addresses, content keys,
 * and optional extensions, handle and menu settings. The area id is kept in a nullable private
 * member so that it can default to the window correlation id.
 */
using System;
using System.Runtime.Serialization;

using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    [DataContract]
	public class RemoteViewRegistrationRequest
	{
	    [DataMember(IsRequired = false)]
	    private UiKey? _remoteViewAreaId;

	    [DataMember]
	    public int ProcessId { get; set; }

	    [DataMember]
		public UiKey RemoteViewId { get; set; }
	    
	    [DataMember]
		public BrariVan.Common.Container<String> RemoteAppInstanceId { get; set; }

	    [DataMember]
		public string RemoteViewAddress { get; set; }

        [DataMember]
        public string RemoteMenuViewAddress { get; set; }

        [DataMember]
		public UiKey RemoteContentContainerKey { get; set; }

        [DataMember]
        public UiKey InitialRegionKey { get; set; }

        [DataMember]
		public UiKey RemoteWindowCorrelationId { get; set; }

	    [DataMember(IsRequired = false)]
	    public ClientServiceExtensionDescriptor[] ExtensionDescriptors { get; set; }

	    [DataMember(IsRequired = false)]
	    public IntPtr? RemoteViewHandle { get; set; }

	    [DataMember(IsRequired = false)]
	    public int MenuVersion { get; set; }

        [DataMember(IsRequired = false)]
        public bool ShowOnlyIfAreaPrepared { get; set; }

	    [IgnoreDataMember]
	    public UiKey RemoteViewAreaId
	    {
	        // While no value has been set, or the deserialized member was absent and left null,
	        // the window correlation id is returned. Assigning any value ends this fallback.
	        get { return _remoteViewAreaId ?? RemoteWindowCorrelationId; }
            set { _remoteViewAreaId = value; }
	    }
    }
}
