/*
 * Builds a host descriptor for a remote window from an address, a native handle contract and its
 * owner.
 */
using System.AddIn.Contract;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.UI.Windows;

namespace GarlaTro.Magneto.UI.Windows
{
    internal interface IRemoteMagnetoWindowHostFactory
    {
        /// <summary>
        /// extensionChannelId is optional and defaults to null.
        /// </summary>
        NativeHandleHostDescriptor CreateHost(string address, INativeHandleContract contract, IRemoteMagnetoWindow owner, string extensionChannelId = null);
    }
}
