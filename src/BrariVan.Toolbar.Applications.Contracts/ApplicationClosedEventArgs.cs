using System;

using BrariVan.Toolbar.DataAccess.Analytic;

namespace BrariVan.Toolbar.Applications.Contracts
{
    public class ApplicationClosedEventArgs : EventArgs
    {
        public ApplicationClosedEventArgs(int exitCode, AppClosingReason reason)
        {
            this.ExitCode = exitCode;
            this.Reason = reason;
        }

        public int ExitCode { get; private set; }

        /// <summary>
        /// Indicates whether the application has been closed by Toolbar or not.
        /// </summary>
        public bool ClosedByToolbar => this.Reason != AppClosingReason.No;

        /// <summary>
        /// The setter is public, so ClosedByToolbar can change after construction. Any reason other
        /// than No counts as closed by Toolbar.
        /// </summary>
        public AppClosingReason Reason { get; set; }
    }
}
