/*
 * Does nothing for remote view focus: Register returns Rx's Disposable.Empty, whose Dispose has no
 * effect, and both OnClicked overloads ignore their input.
 */
using System;
using System.Reactive.Disposables;
using GarlaTro.Magneto.RemoteTabs.Contracts;

namespace GarlaTro.Magneto.RemoteTabs.Host.Model
{
    internal class NullRemoteViewFocusHandler : IRemoteViewFocusHandler
    {
        public IDisposable Register(IntPtr remoteViewHandle, IRemoteViewController remoteViewController)
        {
            return Disposable.Empty;
        }

        public void OnClicked(IRemoteViewController controller)
        {
        }

        public void OnClicked(RemoteNativeWindowsMessage eventData)
        {
        }
    }
}
