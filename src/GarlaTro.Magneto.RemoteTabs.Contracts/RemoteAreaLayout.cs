using System;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    /// <summary>
    /// Represents a layout of an area that is hosted by a remote <see cref="RemoteView"/>
    /// </summary>
    [Serializable]
    [DataContract(Name = "AreaLayout", Namespace = "autobahn")]
    [System.ComponentModel.ImmutableObject(true)]
    public sealed class RemoteAreaLayout
    {
        #region Fields

        /// <summary>
        /// Name, namespace and order fix the wire form "AreaLayout" in "autobahn". Changing them
        /// breaks reading data written with the current form. IsRequired makes deserialization fail
        /// when an element is missing. [Serializable] writes field names, so renaming these fields
        /// also changes that form.
        /// </summary>
        [DataMember(Name = "areaKey", Order = 0, IsRequired = true)]
        private readonly UiKey _areaId;

        [DataMember(Name = "remoteAppInstanceId", Order = 1, IsRequired = true)]
        private readonly Container<string> _remoteAppInstanceId;

        [DataMember(Name = "remoteWindowLayout", Order = 2, IsRequired = true)]
        private readonly UiComponentLayout _remoteWindowLayout;

        [DataMember(Name = "remoteWindowContentLayout", Order = 3, IsRequired = true)]
        private readonly UiComponentLayout _remoteWindowContentLayout;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoteAreaLayout"/> class.
        /// </summary>
        public RemoteAreaLayout(
            UiKey areaId, UiComponentLayout remoteWindowLayout,
            UiComponentLayout remoteWindowContentLayout, Container<string> remoteAppInstanceId)
        {
            _areaId = areaId;
            _remoteWindowLayout = remoteWindowLayout;
            _remoteWindowContentLayout = remoteWindowContentLayout;
            _remoteAppInstanceId = remoteAppInstanceId;
        }

        #endregion

        #region Properties

        /// <summary>
        /// id of the area
        /// </summary>
        public UiKey AreaId
        {
            get { return _areaId; }
        }

        /// <summary>
        /// Layout of the window as returned by the data provider
        /// </summary>
        public UiComponentLayout RemoteWindowLayout
        {
            get { return _remoteWindowLayout; }
        }

        /// <summary>
        /// Layout of the window content as returned by the data provider
        /// </summary>
        public UiComponentLayout RemoteWindowContentLayout
        {
            get { return _remoteWindowContentLayout; }
        }

        /// <summary>
        /// Container of the <see cref="CoreContext.ApplicationInstanceKey"/> of the hosted application
        /// </summary>
        public Container<string> RemoteAppInstanceId
        {
            get { return _remoteAppInstanceId; }
        }

        #endregion
    }
}
