/*
 * A fixed sample of the session-expiration data: a snapshot loaded from a remote image address,
 * IsRestoring left false, and a restart command that does nothing.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Xaml.Behaviors.Core;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI.SessionExpiration
{
    internal class SessionExpirationInfoStub : ISessionExpirationInfo
    {
        public SessionExpirationInfoStub()
        {
            Snapshot = new BitmapImage(new Uri("https://integration.appstore.example/appmarket/screenshot/584"));
        }
            
        public ImageSource Snapshot { get; }
        public bool IsRestoring { get; }
        public ICommand ConfirmRestartCommand { get; } = new ActionCommand(() => { });
    }
}
