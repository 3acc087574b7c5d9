/*
 * Tracks open splash sessions, each paired with the subscription to its event stream. Every event
 * a session emits is visited by the repository itself: most kinds are only logged, a shutdown
 * event removes the session and ends its subscription, and a freeze event is ignored. Dispose
 * closes whatever sessions remain and empties the map.
 */
using System;
using System.Reactive.Linq;
using System.Collections.Concurrent;

using Common.Logging;
using GarlaTro.Magneto.Contracts;

namespace GarlaTro.Magneto.Model.Session
{
    internal sealed class SessionsRepository : ISessionsRepository, IDisposable, ISplashEventVisitor
    {
        private static readonly ILog Logger = LogManager.GetLogger<SessionsRepository>();

        /// <summary>
        /// Maps each session to the subscription on its events; the entry lives until that
        /// session's shutdown event or Dispose.
        /// </summary>
        private readonly ConcurrentDictionary<ISplashSession, IDisposable> _sessions;

        public SessionsRepository()
        {
            _sessions = new ConcurrentDictionary<ISplashSession, IDisposable>();
        }

        /// <see cref="IDisposable.Dispose"/>
        public void Dispose()
        {
            // ConcurrentDictionary.Keys returns a snapshot, so sessions removed while closing do
            // not disturb the loop.
            foreach (var session in _sessions.Keys)
            {
                session.Close();
            }

            _sessions.Clear();
        }

        /// <see cref="ISessionsRepository.Add"/>
        public void Add(ISplashSession splashSession)
        {
            // The subscription is made before the insert; if an equal session is already
            // registered, the new subscription is disposed and the call throws, leaving the first
            // registration untouched.
            var subscription = splashSession.EventsObservable.Subscribe(splashEvent => splashEvent.Accept(this));
            if (_sessions.TryAdd(splashSession, subscription))
            {
                return;
            }

            subscription.Dispose();
            throw new InvalidOperationException(string.Format("Cannot add splash session for {0}", splashSession));
        }

        /// <see cref="ISplashEventVisitor.Visit(ShowCompleteEvent)"/>
        public void Visit(ShowCompleteEvent showEvent)
        {
            Logger.TraceFormat("Received show complete event for {0}", showEvent.Session);
        }

        /// <see cref="ISplashEventVisitor.Visit(ShowStartEvent)"/>
        public void Visit(ShowStartEvent showEvent)
        {
            Logger.TraceFormat("Received show start event for {0}", showEvent.Session);
        }

        /// <see cref="ISplashEventVisitor.Visit(OnShutdownEvent)"/>
        public void Visit(OnShutdownEvent onShutdownEvent)
        {
            IDisposable subscription;
            var session = onShutdownEvent.Session;
            // TryRemove lets only one shutdown event dispose the subscription; a repeat or unknown
            // session is logged as an error instead of throwing.
            if (_sessions.TryRemove(session, out subscription))
            {
                subscription.Dispose();
                Logger.DebugFormat("Session {0} deleted", session);
            }
            else
            {
                Logger.ErrorFormat("Cannot delete {0} session on a shutdown event", session);
            }
        }

        /// <see cref="ISplashEventVisitor.Visit(PositionChangedEvent)"/>
        public void Visit(PositionChangedEvent positionChangedEvent)
        {
            Logger.TraceFormat("Received position complete event for {0}: {1}", positionChangedEvent.Session, positionChangedEvent.Position);
        }

        /// <see cref="ISplashEventVisitor.Visit(WindowStateChangedEvent)"/>
        public void Visit(WindowStateChangedEvent windowStateChangedEvent)
        {
            Logger.TraceFormat("Received window state changed event for {0}: {1}", windowStateChangedEvent.Session, windowStateChangedEvent.WindowState);
        }

        public void Visit(OnFreezedEvent onFreezedEvent)
        {
        }
    }
}
