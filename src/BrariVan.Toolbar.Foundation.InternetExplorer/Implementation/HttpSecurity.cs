using System;
using MSHTML;

namespace BrariVan.Toolbar.Foundation.InternetExplorer.Implementation
{
    /// <summary>
    /// The host's IHttpSecurity: UI is parented to the browser's document window, and each security
    /// problem is raised as WBSecurityProblem, whose retvalue goes back to the browser. It starts as
    /// S_FALSE (the browser's own handling), so a problem is ignored only when a handler says so.
    /// </summary>
    public class HttpSecurity : IHttpSecurity
    {
        private readonly DocHostUIHandler _docHostUIHandler;
        private readonly ComWebBrowser _sender;

        public HttpSecurity(DocHostUIHandler docHostUIHandler, ComWebBrowser sender)
        {
            _docHostUIHandler = docHostUIHandler;
            _sender = sender;
        }

        public event SecurityProblemEventHandler WBSecurityProblem;

        public int GetWindow(ref Guid rguidReason, ref IntPtr phwnd)
        {
            phwnd = _docHostUIHandler.IEServerHandle;
            return HResults.S_OK;
        }

        public int OnSecurityProblem(uint dwProblem)
        {
            var args = new SecurityProblemEventArgs((int)dwProblem) { retvalue = HResults.S_FALSE };
            WBSecurityProblem?.Invoke(_sender, args);
            return args.retvalue;
        }
    }
}
