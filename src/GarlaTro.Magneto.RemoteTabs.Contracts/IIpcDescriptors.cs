/*
 * Registers and implements the IIpcDescriptor that gives magneto clients and hosts a named-pipe
 * binding and the pipe address of each channel. The registration provider reads the
 * magneto.sendTimeout setting and builds one singleton IpcDescriptor from it, so every consumer
 * shares the same send timeout. IpcDescriptor parses that value once in its constructor. Each
 * Binding read then builds a fresh NetNamedPipeBinding, and each address method rejects an empty
 * id before formatting it into a fixed net.pipe URI.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using BrariVan.Common;
using GarlaTro.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    internal sealed class IpcRegistrationMetadataProvider : BaseRegistrationMetadataProvider
    {
        protected override void Initialize()
        {
            // The first lambda gathers the setting into an anonymous object; the second turns that
            // object into the descriptor, registered as a singleton.
            base.RegisterSingleton(
                x =>
                {
                    // The key defaults to string.Empty, which the constructor treats as unset,
                    // keeping the 60-second send timeout.
                    var magnetoDuration = x.Get<string>(new Application.Contracts.Settings.SettingsValuePrerequisite<string>(
                        new Application.Settings.StringSettingsKey("magneto.sendTimeout", string.Empty)));

                    return new
                    {
                         MagnetoIPCSendTimeout = magnetoDuration
                    };
                },
                c => (IIpcDescriptor)new IpcDescriptor(c.MagnetoIPCSendTimeout));
        }
    }

    // This implementation is responsible for creating bindings and resolving addresses
    // used for communication between magneto clients and hosts.
    public sealed class IpcDescriptor : IIpcDescriptor
    {
        #region Constants and statics

        private const string ClientViewAddressFormat = "net.pipe://magneto/WADK_MultiProcessTabs_Client/{0}";
        private const string ClientMenuViewAddressFormat = "net.pipe://magneto/WADK_MultiProcessTabs_Client/{0}/Menu";
        private const string RemoteViewHostChannelAddressFormat = "net.pipe://magneto/WADK_MultiProcessTabs_Host/{0}";
        private const string WorkspaceChannelAddressFormat = "net.pipe://magneto/WADK_MultiProcessTabs_Workspaces/{0}";
        private const string WorkspaceAutomationChannelAddressFormat = "net.pipe://magneto/WADK_MultiProcessTabs_Workspaces/automation/{0}";
        private const string WorkspaceChannelCallbackAddressFormat = "net.pipe://magneto/WADK_MultiProcessTabs_Workspaces/{0}/callback";
        private const string NotificationHostAddressFormat = "net.pipe://magneto/WADK_RemoteViewEventNotificationService/{0}";
        private const string ExtensionChannelAddressFormat = "net.pipe://magneto/WADK_MultiProcessTabs_Extension_{0}/{1}";
        

        /// <summary>
        /// These timeouts are fixed for every binding; only the send timeout comes from settings.
        /// </summary>
        private static readonly TimeSpan OpenTimeout = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan CloseTimeout = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan ReceiveTimeout = TimeSpan.FromMinutes(2);
        private readonly TimeSpan _sendTimeout;
        #endregion

        public IpcDescriptor(string magnetoIpcSendTimeout)
        {
            // The default applies when the setting is null, blank or unparsable. "90" yields 90
            // seconds, while "abc" stays at 60. A number too large for TimeSpan makes FromSeconds
            // throw here.
            _sendTimeout = TimeSpan.FromSeconds(60);

            if (!string.IsNullOrWhiteSpace(magnetoIpcSendTimeout))
            {
                double setting;
                if(double.TryParse(magnetoIpcSendTimeout, out setting))
                    _sendTimeout = TimeSpan.FromSeconds(setting);
            }
        }

        /// <summary>
        /// Gets the binding to be used for the IPC communication
        /// </summary>
        public Binding Binding
        {
            // Every read returns a new binding instance, so changing one caller's binding doesn't
            // affect another's.
            get { return CreateNetNamedPipeBinding(); }
        }

        private NetNamedPipeBinding CreateNetNamedPipeBinding()
        {
            // MaxReceivedMessageSize of int.MaxValue lifts WCF's default 65536-byte receive quota,
            // so large messages aren't rejected.
            return new NetNamedPipeBinding
            {
                Security =
                {
                    Mode = NetNamedPipeSecurityMode.None
                },
                OpenTimeout = OpenTimeout,
                CloseTimeout = CloseTimeout,
                SendTimeout = _sendTimeout,
                ReceiveTimeout = ReceiveTimeout,
                MaxReceivedMessageSize = int.MaxValue,
            };
        }

        /// <summary>
        /// Gets the address of a <see cref="IRemoteViewsHostService"/>
        /// </summary>
        public string GetRemoteViewsHostChannelAddress(string magnetoHostId)
        {
            // Guard fails on an empty id, so no address ends in a bare slash; the other address
            // methods repeat this check.
            Guard.ArgumentIsNotEmpty(magnetoHostId, () => () => magnetoHostId);
            return string.Format(RemoteViewHostChannelAddressFormat, magnetoHostId);
        }

        /// <summary>
        /// Gets the address of a <see cref="IWorkspaceChannel"/>
        /// </summary>
        public string GetWorkspaceChannelAddress(string magnetoHostId)
        {
            Guard.ArgumentIsNotEmpty(magnetoHostId, () => () => magnetoHostId);
            return string.Format(WorkspaceChannelAddressFormat, magnetoHostId);
        }

        /// <summary>
        ///  Gets the address of a <see cref="IWorkspaceAutomationChannel"/>
        /// </summary>
        public string GetWorkspaceAutomationChannelAddress(string magnetoHostId)
        {
            Guard.ArgumentIsNotEmpty(magnetoHostId, () => () => magnetoHostId);
            return string.Format(WorkspaceAutomationChannelAddressFormat, magnetoHostId);
        }

        /// <summary>
        /// Gets the address of a callback-address of the workspace
        /// </summary>
        public string GetWorkspaceChannelCallbackAddress(string magnetoHostId)
        {
            Guard.ArgumentIsNotEmpty(magnetoHostId, () => () => magnetoHostId);
            return string.Format(WorkspaceChannelCallbackAddressFormat, magnetoHostId);
        }

        /// <summary>
        /// Gets the address of a <see cref="IRemoteViewsNotificationService"/>
        /// </summary>
        public string GetNotificationServiceAddress(string magnetoHostId)
        {
            Guard.ArgumentIsNotEmpty(magnetoHostId, () => () => magnetoHostId);
            return string.Format(NotificationHostAddressFormat, magnetoHostId);
        }
        
        /// <summary>
        /// Gets the address for the <see cref="IClientViewService"/> with the given id
        /// </summary>
        public string GetClientViewAddress(string viewId)
        {
            Guard.ArgumentIsNotEmpty(viewId, () => () => viewId);
            return string.Format(ClientViewAddressFormat, viewId);
        }

        public string GetClientMenuViewAddress(string menuViewId)
        {
            Guard.ArgumentIsNotEmpty(menuViewId, () => () => menuViewId);
            return string.Format(ClientMenuViewAddressFormat, menuViewId);
        }

        /// <summary>
        /// Gets the address for the specific <see cref="IClientServiceExtension"/> with the given type and channel id
        /// </summary>
        public string GetExtensionAddress(System.Type extension, string extensionChannelId)
        {
            Guard.ArgumentIsNotNull(extension, nameof(extension));
            Guard.ArgumentIsNotEmpty(extensionChannelId, () => () => extensionChannelId);
            return string.Format(ExtensionChannelAddressFormat, extension.Name, extensionChannelId);
        }
    }
}
