using System;
using System.Runtime.InteropServices;
using MSHTML;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The host's IAuthenticate: WBAuthenticate is asked for credentials. When a handler supplies them
    /// they go back to the browser; otherwise the browser gets the host window to show its own prompt.
    /// </summary>
    public class Authenticate : IAuthenticate
    {
        private readonly ComWebBrowser _sender;
        private readonly IHandleHolder _handleHolder;

        public Authenticate(ComWebBrowser sender, IHandleHolder handleHolder)
        {
            _sender = sender;
            _handleHolder = handleHolder;
        }

        public event AuthenticateEventHandler WBAuthenticate;

        int IAuthenticate.Authenticate(ref IntPtr phwnd, ref IntPtr pszUsername, ref IntPtr pszPassword)
        {
            var args = new AuthenticateEventArgs();
            WBAuthenticate?.Invoke(_sender, args);
            if (args.handled)
            {
                // The browser frees both strings with CoTaskMemFree.
                phwnd = IntPtr.Zero;
                pszUsername = Marshal.StringToCoTaskMemUni(args.username ?? string.Empty);
                pszPassword = Marshal.StringToCoTaskMemUni(args.password ?? string.Empty);
            }
            else
            {
                phwnd = _handleHolder.Handle;
                pszUsername = IntPtr.Zero;
                pszPassword = IntPtr.Zero;
            }

            return HResults.S_OK;
        }
    }
}
