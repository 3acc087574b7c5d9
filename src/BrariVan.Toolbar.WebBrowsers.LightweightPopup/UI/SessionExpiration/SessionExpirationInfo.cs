/*
 * Immutable data bound to the session-expiration cover: an optional snapshot, whether a restore is
 * in progress, and a restart command.
 */
using System;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors.Core;

namespace BrariVan.Toolbar.WebBrowsers.LightweightPopup.UI.SessionExpiration
{
    public class SessionExpirationInfo : ISessionExpirationInfo
    {
        public SessionExpirationInfo(bool isRestoring = false, ImageSource snapshot = null, Action confirmRestartAction = null)
        {
            IsRestoring = isRestoring;
            Snapshot = snapshot;
            // A null action becomes a no-op, so the command always exists and executing it never
            // needs a null check.
            ConfirmRestartCommand = new ActionCommand(confirmRestartAction ?? (() => { }));
        }

        public ImageSource Snapshot { get; }
        public bool IsRestoring { get; }
        public ICommand ConfirmRestartCommand { get; }
    }
}
