/*
 * Wraps an IWebLoginBrowserCallback so that its calls can be muted. The factory builds a new
 * wrapper around the callback it is given, and every callback method checks one shared suspend
 * flag before forwarding the call. Suspend and Resume only flip that flag. While the flag is set,
 * calls are logged and dropped, not queued, so the wrapped object sees nothing until Resume and
 * never receives the calls made while suspended.
 */
using Common.Logging;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.WebLogin
{
    internal class SuspendableBrowserCallbackWrapperFactory : ISuspendableBrowserCallbackWrapperFactory
    {
        public ISuspendableBrowserCallback Create(IWebLoginBrowserCallback wrappedObject)
        {
            return new SuspendableBrowserCallbackWrapper(wrappedObject);
        }
    }

    internal class SuspendableBrowserCallbackWrapper: ISuspendableBrowserCallback
    {
        private static readonly ILog Log = LogManager.GetLogger<SuspendableBrowserCallbackWrapper>();

        private readonly IWebLoginBrowserCallback _wrappedObject;
        /// <summary>
        /// Volatile so that a change made by Suspend or Resume on one thread is seen by forwarding
        /// calls on another thread without locking.
        /// </summary>
        private volatile bool _suspend;

        public SuspendableBrowserCallbackWrapper(IWebLoginBrowserCallback wrappedObject)
        {
            _wrappedObject = wrappedObject;
        }

        public void Suspend()
        {
            Log.DebugFormat("Suspend");
            _suspend = true;
        }

        public void Resume()
        {
            Log.DebugFormat("Resume");
            _suspend = false;
        }

        /// <summary>
        /// Every forwarding method follows this pattern: while suspended it logs and returns, so
        /// the wrapped callback gets no call at all rather than a delayed one.
        /// </summary>
        public void SetHeight(int height)
        {
            if (_suspend)
            {
                Log.Debug("Suspended");
                return;
            }
            _wrappedObject.SetHeight(height);
        }

        public void Initialized()
        {
            if (_suspend)
            {
                Log.Debug("Suspended");
                return;
            }
            _wrappedObject.Initialized();
        }

        public void Failed()
        {
            if (_suspend)
            {
                Log.Debug("Failed");
                return;
            }
            _wrappedObject.Failed();
        }

        public void Initializing()
        {
            if (_suspend)
            {
                Log.Debug("Suspended");
                return;
            }
            _wrappedObject.Initializing();
        }

        public void ChangeLoginType(LoginType loginType, string message = null)
        {
            if (_suspend)
            {
                Log.Debug("Suspended");
                return;
            }
            _wrappedObject.ChangeLoginType(loginType, message);
        }

        public void OpenContacts()
        {
            if (_suspend)
            {
                Log.Debug("OpenContacts");
                return;
            }
            _wrappedObject.OpenContacts();
        }

        public void ShowNortenoHelp(string currentUserName)
        {
            if (_suspend)
            {
                Log.Debug("ShowNortenoHelp");
                return;
            }
            _wrappedObject.ShowNortenoHelp(currentUserName);
        }
    }
}
