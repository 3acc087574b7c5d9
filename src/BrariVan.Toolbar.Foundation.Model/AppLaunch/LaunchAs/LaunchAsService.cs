using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.CommandLine;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher;
using BrariVan.Toolbar.Foundation.Model.Lite;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchAs
{
    /// <summary>
    /// Launches an app under another session by starting a helper toolbar (Toolbar Lite) for it:
    /// the helper gets the app, the location, the login types and the two pipe handles as
    /// "ngl." arguments (the names LiteCmdLineParams gives and Lite's parser reads), and the
    /// session's assertions as the first line of its standard input, where later renewals follow.
    /// The helper is then registered with the Lite manager, which talks to it over the pipes.
    /// </summary>
    internal sealed class LaunchAsService : ILaunchAsService
    {
        private static readonly ILog Log = LogManager.GetLogger<LaunchAsService>();

        private readonly IToolbarContext _toolbarContext;
        private readonly IToolbarDirectoriesProvider _toolbarDirectoriesProvider;
        private readonly IAppProcessLauncher _appProcessLauncher;
        private readonly IToolbarLiteManager _toolbarLiteManager;

        public LaunchAsService(IToolbarContext toolbarContext, IToolbarDirectoriesProvider toolbarDirectoriesProvider,
            IAppProcessLauncher appProcessLauncher, IToolbarLiteManager toolbarLiteManager)
        {
            _toolbarContext = toolbarContext;
            _toolbarDirectoriesProvider = toolbarDirectoriesProvider;
            _appProcessLauncher = appProcessLauncher;
            _toolbarLiteManager = toolbarLiteManager;
        }

        public async Task LaunchAppAs(ILaunchable launchable, LaunchReferrer referrer, ISession session)
        {
            Log.InfoFormat("Launching app '{0}' as '{1}' ({2}) from {3}", launchable.AppKey, session.UserLogin, session.LoginType, referrer);
            // The helper reads from the first pipe and writes to the second.
            var toHelper = new AnonymousPipeServerStream(PipeDirection.Out, System.IO.HandleInheritability.Inheritable);
            var fromHelper = new AnonymousPipeServerStream(PipeDirection.In, System.IO.HandleInheritability.Inheritable);
            try
            {
                var arguments = CreateArguments(launchable, session, toHelper.GetClientHandleAsString(), fromHelper.GetClientHandleAsString());
                var standardInput = ToolbarLiteHelper.EncodeSamls(session.SamlAssertion, session.CidpSamlAssertion) + Environment.NewLine;
                var helper = await _appProcessLauncher.Start(new ProcessLaunchRequest(_toolbarDirectoriesProvider.LiteFilePath,
                    string.Join(" ", arguments.Select(Quote)), null, standardInput, null, false, null, false)).ConfigureAwait(false);
                // The helper holds its own copies of the client ends now.
                toHelper.DisposeLocalCopyOfClientHandle();
                fromHelper.DisposeLocalCopyOfClientHandle();
                _toolbarLiteManager.RegisterToolbarLite(session.UserLogin, session.LoginType == LoginType.LinkedSecondaryLogin,
                    helper, fromHelper, toHelper, launchable);
            }
            catch
            {
                toHelper.Dispose();
                fromHelper.Dispose();
                throw;
            }
        }

        private IEnumerable<string> CreateArguments(ILaunchable launchable, ISession session, string pipeInHandle, string pipeOutHandle)
        {
            var arguments = new Dictionary<string, object>
            {
                [LiteCmdLineParams.AppKey] = launchable.AppKey,
                [LiteCmdLineParams.AppName] = launchable.Name,
                [LiteCmdLineParams.Location] = _toolbarContext.Location?.Name,
                [LiteCmdLineParams.ConnectedLocation] = _toolbarContext.ConnectedLocation?.Name,
                [LiteCmdLineParams.LoginType] = session.LoginType,
                [LiteCmdLineParams.ParentLoginType] = _toolbarContext.Session?.LoginType,
                [LiteCmdLineParams.LastLoginTime] = session.LastLoginTimeUtc?.ToUnixTimeSeconds(),
                [LiteCmdLineParams.LogDirectory] = _toolbarDirectoriesProvider.GetAppLogDirectory(launchable.AppKey),
                [LiteCmdLineParams.PipeInHandle] = pipeInHandle,
                [LiteCmdLineParams.PipeOutHandle] = pipeOutHandle,
                [LiteCmdLineParams.IsWebSsoAvailable] = session.SamlAssertion != null ? "true" : "false",
                [LiteCmdLineParams.IsCidpAvailable] = session.CidpSamlAssertion != null ? "true" : "false",
                [CommandLineParameters.Login] = session.UserLogin,
                [CommandLineParameters.IdentityProvider] = session.IdentityProvider,
            };
            // An argument without a value is left out, so the helper's parser takes its default.
            return arguments.Where(a => a.Value != null).Select(a => a.Key + "=" + a.Value);
        }

        private static string Quote(string argument)
        {
            return argument.Contains(" ") ? "\"" + argument + "\"" : argument;
        }
    }
}
