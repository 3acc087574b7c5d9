/*
 * Registers a remote view under its native handle and reports clicks, either as a controller or as
 * a raw remote native window message.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
	using System;
	using GarlaTro.Magneto.RemoteTabs.Contracts;

	internal interface IRemoteViewFocusHandler
	{
		IDisposable Register(nint remoteViewHandle, IRemoteViewController remoteViewController);
		void OnClicked(IRemoteViewController controller);
		void OnClicked(RemoteNativeWindowsMessage eventData);
	}
}
