using System;
using System.Diagnostics;
using System.Linq;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.LogShipping;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.UI.Services
{
    /// <summary>
    /// Reports the toolbar's own failed start as an internal component crash, so it is sent with
    /// the toolbar's logs like the crash of any other component.
    /// </summary>
    internal class ToolbarCrashReporter : IInternalComponentCrashReporter, IDisposable
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly IToolbarVersionProvider _toolbarVersionProvider;

        public event Action<ComponentCrashInfo> InternalComponentCrashed = _ => { };

        public ToolbarCrashReporter(IToolbarContext toolbarContext, IToolbarVersionProvider toolbarVersionProvider)
        {
            _toolbarContext = toolbarContext;
            _toolbarVersionProvider = toolbarVersionProvider;
            _toolbarContext.ToolbarFailedToStart += OnToolbarFailedToStart;
        }

        private void OnToolbarFailedToStart(FailedToStartEventArgs args)
        {
            InternalComponentCrashed(CreateCrashInfo(args.Exception, Process.GetCurrentProcess().ProcessName + ".exe", _toolbarVersionProvider.Version));
        }

        /// <summary>
        /// A full disk leaves no room to pack logs, so that failure is reported without them.
        /// </summary>
        internal static ComponentCrashInfo CreateCrashInfo(Exception exception, string processName, string version)
        {
            return new ComponentCrashInfo
            {
                AppKey = "TBNG",
                ProcessName = processName,
                Version = version,
                Reason = exception?.GetType().Name ?? "Failed to start",
                LogRequests = exception != null && exception.IsDiskFull()
                    ? Enumerable.Empty<LogRequest>()
                    : new[] { LogRequestHelper.GetToolbarLogRequest() }
            };
        }

        public void Dispose()
        {
            _toolbarContext.ToolbarFailedToStart -= OnToolbarFailedToStart;
        }
    }
}
