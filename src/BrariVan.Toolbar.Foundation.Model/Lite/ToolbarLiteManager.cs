/*
 * Keeps track of running tblite processes, each linked by a pair of pipe streams and tied to the
 * app that launched it. RegisterToolbarLite stores an instance whose background loop reads
 * messages from the inbound pipe and raises OnMessage. The instance is removed and disposed when
 * its process exits. ExpireSession writes an expire-session message to every instance. When the
 * main session authenticates, the manager re-authenticates each linked secondary login on the
 * thread pool and writes the encoded SAML assertions to the standard input of that login's
 * processes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using IRequiredAuthenticationProvider = BrariVan.Toolbar.DataAccess.AuthenticationService.IRequiredAuthenticationProvider;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.Lite
{
    class ToolbarLiteManager : IToolbarLiteManager, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<ToolbarLiteManager>();

        private readonly IToolbarContext _toolbarContext;
        private readonly ILinkedAccountAuthenticator _linkedAccountAuthenticator;
        private readonly IRequiredAuthenticationProvider _requiredAuthenticationProvider;
        private readonly IUpgradeAuthenticationService _upgradeAuthenticationService;
        private readonly ISamlComplementer _samlComplementer;
        private readonly CancellationTokenSource _disposeCTS = new CancellationTokenSource();
        /// <summary>
        /// Latest app registered per app key, used to turn the keys reported by instances back into
        /// apps; registering a key again overwrites the entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, ILaunchable> _appByAppKey = new ConcurrentDictionary<string, ILaunchable>();
        /// <summary>
        /// Live instances by their generated Id; entries are removed when the process exits.
        /// </summary>
        private readonly ConcurrentDictionary<string, TbLiteInstanceInfo> _instances = new ConcurrentDictionary<string, TbLiteInstanceInfo>();

        /// <summary>
        /// Starting with an empty handler lets instances raise the event without a null check when
        /// nobody has subscribed.
        /// </summary>
        public event Action<LiteMessage> OnMessage = _ => { };

        public ToolbarLiteManager(
            IToolbarContext toolbarContext,
            ILinkedAccountAuthenticator linkedAccountAuthenticator,
            IRequiredAuthenticationProvider requiredAuthenticationProvider,
            IUpgradeAuthenticationService upgradeAuthenticationService,
            ISamlComplementer samlComplementer)
        {
            _toolbarContext = toolbarContext;
            _linkedAccountAuthenticator = linkedAccountAuthenticator;
            _requiredAuthenticationProvider = requiredAuthenticationProvider;
            _upgradeAuthenticationService = upgradeAuthenticationService;
            _samlComplementer = samlComplementer;

            // Each main-session authentication triggers a renewal of linked secondary logins.
            _toolbarContext.Authenticated += OnAuthenticated;
        }

        public void RegisterToolbarLite(string userLogin, bool isLinkedLogin, IProcessDescription processDescription, PipeStream pipeStreamIn, PipeStream pipeStreamOut, ILaunchable app)
        {
            // The main login is taken from the current session at registration, while userLogin is
            // the login the tblite runs as; the instance starts reading its pipe here.
            var instance = new TbLiteInstanceInfo(_toolbarContext.Session.UserLogin, userLogin, isLinkedLogin, processDescription, pipeStreamIn, pipeStreamOut, app, this);

            _appByAppKey[app.AppKey] = app;

            Log.Debug($"Register tblite {instance.Id} for user {userLogin}, process id {processDescription.Process.Id}");

            _instances.TryAdd(instance.Id, instance);
            // On exit the instance is dropped and disposed, which cancels its read-loop token and
            // closes both pipes.
            instance.ProcessDescription.Process.Exited += (sender, e) =>
            {
                _instances.TryRemove(instance.Id, out var removed);
                removed.Dispose();
            };
        }

        public void ExpireSession()
        {
            // Works on a snapshot, so instances added or removed meanwhile don't disturb the loop;
            // a failing send is logged and the rest still get the message.
            var instances = _instances.ToArray().Select(x => x.Value);
            foreach (var instance in instances)
            {
                try
                {
                    instance.SendMessage(new LiteMessage { MessageType = LiteMessageType.ExpireSession });
                }
                catch (Exception e)
                {
                    Log.Error("Exception when sending expire session to tblite " + instance.Id, e);
                }
            }
        }

        private void OnAuthenticated(ISession session)
        {
            Log.Debug($"Schedule RenewLinkedLoginSaml for user {session.UserLogin}");
            // Runs the renewal on the thread pool so the event handler returns at once; errors are
            // logged, and the dispose token cancels pending work.
            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => RenewLinkedLoginSaml(session), _disposeCTS.Token), Log,
                $"Error when RenewLinkedLoginSaml for user {session.UserLogin}");
        }

        private async Task RenewLinkedLoginSaml(ISession mainSession)
        {
            // For example, two linked instances of login X and one unlinked instance for the same
            // main login give one group: X with two instances. Instances for other main logins are
            // ignored.
            var linkedLoginInstances = _instances.ToArray().Select(x => x.Value)
                .Where(x => x.IsLinkedLogin && x.MainUserLogin == mainSession.UserLogin)
                .GroupBy(x => x.SecondaryUserLogin).ToDictionary(xs => xs.Key, xs => xs.ToArray());

            if (linkedLoginInstances.Count == 0)
            {
                Log.Debug("No linked secondary login tblite");
                return;
            }

            foreach (var userLogin in linkedLoginInstances.Keys)
            {
                // Apps for this login come from the distinct keys across its instances, kept only
                // where the key is in _appByAppKey.
                var allAppKeys = linkedLoginInstances[userLogin].SelectMany(x => x.AppKeys).Distinct();
                var apps = allAppKeys.Select(appKey => _appByAppKey.TryGetValue(appKey, out var app) ? app : null).Where(app => app != null).ToArray();
                Log.Debug($"Tblite for user {userLogin} have apps with keys {string.Join(", ", apps.Select(x => x.AppKey))}");

                // If the current login type does not match the required authentication of any app,
                // authentication is upgraded before the secondary login is authenticated.
                if (apps.Any(app => !_requiredAuthenticationProvider.Matches(app.RequiredAuthentication, _toolbarContext.Session.LoginType)))
                {
                    await _upgradeAuthenticationService.UpgradeAuthentication(_disposeCTS.Token, AuthenticationReason.UpgradeAuthenticationLevel, apps);
                }

                Log.Debug($"Authenticate linked secondary account {userLogin}");
                // An exception from authentication or SAML completion leaves this method and skips
                // the remaining logins.
                var secondarySession = await _linkedAccountAuthenticator.Authenticate(userLogin, mainSession, _disposeCTS.Token, LoginScope.SideLogin);
                secondarySession = await _samlComplementer.Complement(secondarySession, default);
                // Both assertions are encoded into one line, which is written once to each
                // still-running instance of this login.
                var encodeSamls = ToolbarLiteHelper.EncodeSamls(secondarySession.SamlAssertion, secondarySession.CidpSamlAssertion);

                foreach (var instance in linkedLoginInstances[userLogin])
                {
                    // The snapshot can include processes that exited after it was taken; those are
                    // skipped.
                    if (instance.ProcessDescription.Process.HasExited)
                    {
                        Log.Debug($"User {userLogin}, tblite {instance.Id} already closed");
                        continue;
                    }
                    // A write failure for one instance is logged without stopping the others.
                    try
                    {
                        Log.Debug($"User {userLogin}, tblite {instance.Id}, write encoded saml to stdin, length {encodeSamls.Length}");
                        await instance.ProcessDescription.StandardInput.WriteLineAsync(encodeSamls);
                        await instance.ProcessDescription.StandardInput.FlushAsync();
                    }
                    catch (Exception e)
                    {
                        Log.Error("Exception when write to tblite " + instance.Id + " stdin for user " + userLogin, e);
                    }
                }
            }
        }

        public void Dispose()
        {
            _toolbarContext.Authenticated -= OnAuthenticated;
            _toolbarContext.AuthenticatedInBackground -= OnAuthenticated;
            // Cancelling stops scheduled or running renewals that observe the token; the source is
            // then disposed.
            _disposeCTS.Cancel();
            _disposeCTS.Dispose();
        }

        private class TbLiteInstanceInfo : IDisposable
        {
            /// <summary>
            /// Random GUID in "N" format: 32 hex digits without hyphens.
            /// </summary>
            public string Id { get; } = Guid.NewGuid().ToString("N");
            public string MainUserLogin { get; }
            public string SecondaryUserLogin { get; }
            public bool IsLinkedLogin { get; }
            public IProcessDescription ProcessDescription { get; }
            /// <summary>
            /// Starts with the registering app's key and is replaced whenever the instance sends an
            /// Apps message.
            /// </summary>
            public string[] AppKeys { get; private set; }

            private readonly CancellationTokenSource _cts = new CancellationTokenSource();
            private readonly PipeStream _pipeStreamIn;
            private readonly PipeStream _pipeStreamOut;
            private readonly ToolbarLiteManager _tbliteManager;

            public TbLiteInstanceInfo(
                string mainUserLogin, 
                string secondaryUserLogin, 
                bool isLinkedLogin,
                IProcessDescription processDescription, 
                PipeStream pipeStreamIn, 
                PipeStream pipeStreamOut,
                ILaunchable app,
                ToolbarLiteManager tbliteManager)
            {
                MainUserLogin = mainUserLogin;
                SecondaryUserLogin = secondaryUserLogin;
                IsLinkedLogin = isLinkedLogin;
                ProcessDescription = processDescription;
                AppKeys = new[] { app.AppKey };
                _pipeStreamIn = pipeStreamIn;
                _pipeStreamOut = pipeStreamOut;
                _tbliteManager = tbliteManager;

                // read messages
                TaskHelper.IgnoreAwait(Task.Run(async () =>
                {
                    while (true)
                    {
                        var message = await ToolbarLiteHelper.ReadMessage(_pipeStreamIn).WithWaitCancellation(_cts.Token, null);
                        if (message == null)
                        {
                            Log.Debug("Read stream to the end");
                            break;
                        }

                        Log.Debug($"Recieve message {message.MessageType} from tblite {Id}");
                        if (message.MessageType == LiteMessageType.Apps)
                        {
                            AppKeys = message.AppKeys;
                        }

                        try
                        {
                            _tbliteManager.OnMessage(message);
                        }
                        catch (Exception e)
                        {
                            Log.Error($"Exception while handling message {message.MessageType} from tblite {Id}", e);
                        }
                    }
                }), Log, "Exception while listen tblite " + Id);
            }

            public void SendMessage(LiteMessage message)
            {
                ToolbarLiteHelper.WriteMessage(_pipeStreamOut, message);
            }

            public void Dispose()
            {
                // Cancels the token watched by the read loop, then closes both pipes.
                _cts.Cancel();
                _cts.Dispose();
                _pipeStreamIn.Dispose();
                _pipeStreamOut.Dispose();
            }
        }
    }
}
