/*
 * Tracks every in-flight request context by id and turns their lifecycle into notifications. Add
 * stores a context together with its terminal and timeout subscriptions and reports the start.
 * When the context reaches a terminal state it is removed, its subscriptions are disposed and the
 * end is reported. Timeouts, and faults raised by dropped connections, are pushed to response
 * subscribers. The dictionary is guarded by a reader-writer lock, public calls also run inside
 * AccureDisposableLock, and listener reports are queued on the thread pool instead of running
 * under the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Environment.Environment;
using BrariVan.Synapse.Environment.Environment.Events;
using BrariVan.Synapse.Messaging.Server.Connection;
using BrariVan.Synapse.Messaging.Server.Model.Context;
using BrariVan.Synapse.Messaging.Server.Model.Streaming;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server.Model.Request
{
    internal class RequestModel : DisposableObject, IRequestModel
    {
        private static readonly ILog Logger = LogManager.GetLogger<RequestModel>();

        private readonly IEventListener _eventListener;
        /// <summary>
        /// Each entry pairs the context with a composite of its terminal and timeout subscriptions,
        /// so Remove can dispose both together with the context.
        /// </summary>
        private readonly Dictionary<Guid, Tuple<IRequestContext, IDisposable>> _contexts;
        /// <summary>
        /// Guards _contexts only; TryGet and HandleConnectionDrop take it for reading, while Add
        /// and Remove take it exclusively.
        /// </summary>
        private readonly ReaderWriterLockSlim _lock;
        /// <summary>
        /// Carries timeout responses, and the results of faults raised by dropped connections, to
        /// whoever called SubscribeResponseHandler.
        /// </summary>
        private readonly Subject<Response> _responseSubject;

        public RequestModel(IEventListener eventListener)
        {
            _eventListener = eventListener;
            _contexts = new Dictionary<Guid, Tuple<IRequestContext, IDisposable>>();
            _lock = new ReaderWriterLockSlim();
            _responseSubject = new Subject<Response>();
            Anchors.Add(_responseSubject);
        }


        public void Add(IRequestContext context)
        {
            // The write lock covers subscribing and inserting; a duplicate id makes Dictionary.Add
            // throw ArgumentException, and the finally still releases the lock.
            using (AccureDisposableLock())
            {
                _lock.EnterWriteLock();
                try
                {
                    var disposable = context
                        .SubscribeTerminal(
                            Observer.Create<Tuple<IRequestContext, RequestExecutionResult>>(OnTerminalState));

                    var timeoutFinisher = context.SubscribeTimeout(Observer.Create<Response>(OnTimeout));

                    var composite = new CompositeDisposable(disposable, timeoutFinisher);
                    var tuple = Tuple.Create(context, (IDisposable) composite);

                    _contexts.Add(context.Id, tuple);
                    Logger.DebugFormat("Request {0} added. Count {1}", context.Id, _contexts.Count);

                    // Streaming contexts are reported as StreamingStarted and all others as
                    // ActionInvoked; OnTerminalState makes the matching end-of-request choice.
                    RequestType requestType = context is StreamingContext
                        ? RequestType.StreamingStarted
                        : RequestType.ActionInvoked;

                    // The report is queued on the thread pool rather than run here, so the
                    // listener runs outside the write lock; NotifyRequestStarted catches its own
                    // exceptions, so they do not reach Add's caller.
                    TaskHelper.IgnoreAwait(
                        TaskHelper.ScheduleOnThreadPool(() => NotifyRequestStarted(context, requestType),
                            default(CancellationToken)),
                        Logger, "Unexpected exception while notifying about request started");
                }
                finally
                {
                    _lock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Looks up the id under the read lock; an unknown id returns false with context set to
        /// null.
        /// </summary>
        public bool TryGet(Guid id, out IRequestContext context)
        {
            using (AccureDisposableLock())
            {
                _lock.EnterReadLock();
                try
                {
                    Tuple<IRequestContext, IDisposable> contextTuple;
                    var found = _contexts.TryGetValue(id, out contextTuple);

                    context = found
                        ? contextTuple.Item1
                        : null;

                    return found;
                }
                finally
                {
                    _lock.ExitReadLock();
                }
            }
        }

        public async Task<Response> HandleFaulted(IFaultMessage message, IApplicationConnection connection)
        {
            Task<Response> task;

            using (AccureDisposableLock())
            {
                IRequestContext context;
                // TryGet takes the read lock itself, so _lock is not held here; an unknown id
                // makes the returned task's result null rather than throwing.
                if (!TryGet(message.Id, out context))
                {
                    Logger.WarnFormat("Cannot handle fault message. Context {0} is not found", message.Id);

                    return null;
                }

                Logger.DebugFormat("Handling fault message from {0}", connection);
                var model = new Request(connection, message);

                // The processing task is started inside the AccureDisposableLock scope but awaited
                // after that scope closes, so the scope is not held while the context processes.
                task = context.Process(model);
            }

            return await task;
        }

        public IDisposable SubscribeResponseHandler(IObserver<Response> observer)
        {
            using (AccureDisposableLock())
            {
                return _responseSubject.Subscribe(observer);
            }
        }

        public void HandleConnectionDrop(IApplicationConnection droppedConnection)
        {
            using (AccureDisposableLock())
            {
                try
                {
                    Logger.InfoFormat("Handling drop for connection {0}", droppedConnection);

                    IRequestContext[] droppedContexts;
                    _lock.EnterReadLock();
                    try
                    {
                        // Takes a snapshot under the read lock. A context matches when the dropped
                        // connection equals its source or its target, and a null target does not
                        // match a non-null dropped connection, because static Equals returns false
                        // in that case.
                        droppedContexts = _contexts
                            .Select(tuple => new {tuple, source = tuple.Value.Item1.Source})
                            .Select(e => new {withSource = e, target = e.tuple.Value.Item1.Target})
                            .Where(e => Equals(droppedConnection, e.withSource.source) || Equals(droppedConnection, e.target))
                            .Select(e => e.withSource.tuple.Value.Item1)
                            .ToArray();
                    }
                    finally
                    {
                        _lock.ExitReadLock();
                    }

                    // The read lock is released before these faults are scheduled, so processing
                    // and subscriber callbacks run with _contexts unlocked.
                    foreach (var context in droppedContexts)
                    {
                        // Each affected context gets a TargetDisconnected fault carrying its own
                        // id, sent as if it came from the dropped connection.
                        var message = new FaultMessage(context.Id, "Peer application disconnected",
                            FaultType.TargetDisconnected);
                        var faultRequest = new Request(droppedConnection, message);

                        // Gives each queued lambda its own copy of the loop variable.
                        var contextLocal = context;
                        TaskHelper.IgnoreAwait(
                            TaskHelper.ScheduleOnThreadPool(() => contextLocal.Process(faultRequest),
                                default(CancellationToken)).ContinueWith(t =>
                            {
                                try
                                {
                                    // t.Result is the Response from Process; if that task faulted,
                                    // reading Result throws AggregateException, and the catch logs
                                    // it instead of pushing anything.
                                    _responseSubject.OnNext(t.Result);
                                }
                                catch (System.Exception e)
                                {
                                    Logger.ErrorFormat(
                                        "Exception while notifying context {0} associated with terminated connection {1}",
                                        e, contextLocal.Id, droppedConnection);
                                }
                            }));
                    }
                }
                catch (System.Exception e)
                {
                    Logger.ErrorFormat("Exception while notifying the requests associated with terminated connection {0}",
                        e, droppedConnection);
                }
            }
        }

        protected override void DisposeCore()
        {
            // Keys are copied to an array first, because Remove deletes from _contexts and
            // changing a Dictionary while enumerating its keys throws InvalidOperationException.
            foreach (var id in _contexts.Keys.ToArray())
            {
                Remove(id);
            }

            _contexts.Clear();
        }

        private static RequestStartedEventArgs GetRequestStartedEventArgs(IRequestContext context,
            RequestType requestType)
        {
            var source = context.Source.ApplicationInstance;
            // Target falls back from the live target connection to the metadata target when no
            // connection is set yet; the target instance id has no such fallback and stays null.
            var target = context.Target?.ApplicationInstance ?? context.InvocationMetadata?.Target;
            var action = context.InvocationMetadata?.Action;
            var sourceInstanceId = context.Source.ApplicationInstanceId;
            var targetInstanceId = context.Target?.ApplicationInstanceId;

            return new RequestStartedEventArgs(requestType, source, sourceInstanceId, target, action, targetInstanceId);
        }

        private static RequestEndedEventArgs GetRequestEndedEventArgs(IRequestContext context, RequestType requestType,
            RequestExecutionResult result)
        {
            var source = context.Source.ApplicationInstance;
            var target = context.Target?.ApplicationInstance ?? context.InvocationMetadata?.Target;
            var action = context.InvocationMetadata?.Action;
            var sourceInstanceId = context.Source.ApplicationInstanceId;
            var targetInstanceId = context.Target?.ApplicationInstanceId;

            // Argument order differs from RequestStartedEventArgs: the target instance id comes
            // before the action here, followed by the result and the context's elapsed time.
            return new RequestEndedEventArgs(requestType, source, sourceInstanceId, target, targetInstanceId, action,
                result, context.ElapsedTime);
        }

        private void Remove(Guid id)
        {
            _lock.EnterWriteLock();
            try
            {
                Tuple<IRequestContext, IDisposable> tuple;
                // A missing id logs an error without throwing; if either Dispose throws, the catch
                // logs it and _contexts.Remove is not reached, so the entry stays.
                if (_contexts.TryGetValue(id, out tuple))
                {
                    // Cleaning
                    tuple.Item1.Dispose();
                    tuple.Item2.Dispose();

                    _contexts.Remove(id);

                    Logger.DebugFormat("Request {0} removed. Count {1}", id, _contexts.Count);
                }
                else
                {
                    string message = string.Format("Failed to remove request id={0}, as it wasn't there", id);
                    Logger.Error(message);
                }
            }
            catch (System.Exception e)
            {
                Logger.ErrorFormat("Failed to remove context {0}", e, id);
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        private void OnTerminalState(Tuple<IRequestContext, RequestExecutionResult> context)
        {
            IRequestContext requestContext = context.Item1;
            Guid id = requestContext.Id;
            Logger.DebugFormat("Context {0} finished execution. Removing.", id);

            // Removal comes first, disposing the context and both subscriptions, so a later lookup
            // of this id fails even before the end report is queued.
            Remove(id);

            var requestType = RequestType.ActionInvoked;
            if (requestContext is StreamingContext)
            {
                // Streaming requests are reported here as StreamingCompleted, while Add reports
                // them as StreamingStarted.
                requestType = RequestType.StreamingCompleted;
            }

            var result = context.Item2;

            TaskHelper.IgnoreAwait(
                TaskHelper.ScheduleOnThreadPool(() => NotifyRequestEnded(context.Item1, result, requestType),
                    default(CancellationToken)),
                Logger, "Unexpected exception while notfying listener about request ended");
        }

        private void OnTimeout(Response response)
        {
            // Only forwards the timeout response to response subscribers; unlike OnTerminalState
            // it does not call Remove, so the entry leaves _contexts through the terminal path or
            // through disposal.
            Logger.DebugFormat("Context {0} finished execution due to timeout. Removing.", response.Model.Id);

            _responseSubject.OnNext(response);
        }

        private void NotifyRequestStarted(IRequestContext context, RequestType requestType)
        {
            try
            {
                // Without a metadata target or action, no event is raised and only a warning is
                // logged; any exception, including one from a null InvocationMetadata, is caught
                // here because the call runs detached on the thread pool.
                if (context.InvocationMetadata.Target == null)
                {
                    Logger.WarnFormat(
                        "Unable to send report about invocation started. Target application was not set");
                    return;
                }

                if (context.InvocationMetadata.Action == null)
                {
                    Logger.WarnFormat(
                        "Unable to send report about invocation started. Action was not set");
                    return;
                }

                _eventListener.RequestStarted(GetRequestStartedEventArgs(context, requestType));
            }
            catch (System.Exception e)
            {
                Logger.WarnFormat("Exception happened during report about invocation started", e);
            }
        }

        private void NotifyRequestEnded(IRequestContext context, RequestExecutionResult result, RequestType requestType)
        {
            try
            {
                // Same guards as NotifyRequestStarted: a missing target or action suppresses the
                // end event, and exceptions end as warnings.
                if (context.InvocationMetadata.Target == null)
                {
                    Logger.WarnFormat(
                        "Unable to send report about invocation finished. Target application was not set");
                    return;
                }

                if (context.InvocationMetadata.Action == null)
                {
                    Logger.WarnFormat(
                        "Unable to send report about invocation finished. Action was not set");
                    return;
                }

                _eventListener.RequestEnded(GetRequestEndedEventArgs(context, requestType, result));
            }
            catch (System.Exception e)
            {
                Logger.WarnFormat("Exception happened during report about invocation finished", e);
            }
        }
    }
}
