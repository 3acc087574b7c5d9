/*
 * Keeps the latest authenticated session and streams its SAML assertions to Synapse listeners. The
 * constructor merges three toolbar context events with the current session, drops nulls and feeds
 * the sessions into a one-item ReplaySubject, so any later subscriber immediately gets the newest
 * session. GetSamlStreaming then filters that replay by remaining time and by the chosen
 * assertion, converting the assertion to a plain string on the thread pool.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Common.Logging;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.Scheduler;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Synapse.Client.Provide;

namespace BrariVan.Toolbar.Foundation.Model.Synapse.ServiceProviders
{
    [ManualRegistration]
    internal sealed class SamlServiceProvider : ISamlServiceProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<SamlServiceProvider>();
        private readonly ReplaySubject<ISession> _sessionSubject = new ReplaySubject<ISession>(1);
        private readonly ISchedulerProvider _schedulerProvider;
        /// <summary>
        /// Holds the subscription that feeds _sessionSubject.
        /// </summary>
        private IDisposable _anchor;

        public SamlServiceProvider(IToolbarContext toolbarContext, ISchedulerProvider schedulerProvider)
        {
            Log.Debug("Creating an instance of SamlServiceProvider");
            _schedulerProvider = schedulerProvider;
            
            var authenticated = Observable.FromEvent<ISession>(x => toolbarContext.Authenticated += x, x => toolbarContext.Authenticated -= x);
            var authenticatedInBackground = Observable.FromEvent<ISession>(x => toolbarContext.AuthenticatedInBackground += x, x => toolbarContext.AuthenticatedInBackground -= x);
            var complementarySamlUpdated = Observable.FromEvent<ISession>(x => toolbarContext.ComplementarySamlUpdated += x, x => toolbarContext.ComplementarySamlUpdated -= x);

            // Null sessions, whether the starting value or an event payload, are dropped before
            // the Do step, so listeners never receive a null session.
            _anchor = authenticated
                .Merge(authenticatedInBackground)
                .Merge(complementarySamlUpdated)
                .StartWith(toolbarContext.Session)
                .Where(session => session != null)
                .Do(session => Log.Debug($"Broadcasting updated saml to listeners; saml login type: {session.LoginType}"),
                    ex => Log.Warn("Saml update stream completed with error", ex),
                    () => Log.Debug("Saml update stream completed"))
                .Subscribe(_sessionSubject);
        }

        /// <summary>
        /// cidp true selects CidpSamlAssertion and false selects SamlAssertion; expired sessions
        /// and sessions lacking the chosen assertion emit nothing.
        /// </summary>
        public IObservable<ISessionForSamlStreaming> GetSamlStreaming(bool cidp) => _sessionSubject
            .Where(session => session.RemainingTime > TimeSpan.Zero)
            .Where(session => GetSaml(session, cidp) != null)
            .Select(session => new SessionForSamlStreaming(GetSaml(session, cidp).ToPlainString(), session.LoginType))
            .ObserveOn(_schedulerProvider.ThreadPool);

        private static System.Security.SecureString GetSaml(ISession session, bool cidp) => cidp ? session?.CidpSamlAssertion : session?.SamlAssertion;
    }
    
    /// <summary>
    /// Carries one assertion as plain text together with its login type; both values are set only
    /// in the constructor.
    /// </summary>
    internal class SessionForSamlStreaming : ISessionForSamlStreaming
    {
        public SessionForSamlStreaming(string samlAssertion, LoginType loginType)
        {
            SamlAssertion = samlAssertion;
            LoginType = loginType;
        }

        public string SamlAssertion { get; private set; }
        public LoginType LoginType { get; private set; }
    }
}
