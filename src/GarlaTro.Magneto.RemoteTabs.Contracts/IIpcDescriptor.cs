/*
 * Supplies the WCF binding and the endpoint address for each channel, built from a host, view,
 * menu view or extension channel id; extension addresses also take the contract type.
 */
using System;
using System.ServiceModel.Channels;

namespace GarlaTro.Magneto.RemoteTabs.Contracts
{
    public interface IIpcDescriptor
    {
        Binding Binding { get; }
        string GetRemoteViewsHostChannelAddress(string magnetoHostId);
        string GetWorkspaceChannelAddress(string magnetoHostId);
        string GetWorkspaceAutomationChannelAddress(string magnetoHostId);
        string GetWorkspaceChannelCallbackAddress(string magnetoHostId);
        string GetClientViewAddress(string viewId);
        string GetClientMenuViewAddress(string menuViewId);
        string GetExtensionAddress(Type extension, string extensionChannelId);
        string GetNotificationServiceAddress(string magnetoHostId);
    }
}
