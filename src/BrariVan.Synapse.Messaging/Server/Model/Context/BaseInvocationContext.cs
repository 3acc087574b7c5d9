/*
 * Base for request contexts that drive one invocation through a request state machine, measure its
 * elapsed time, and tell subscribers when it ends or times out. A derived class must call
 * InitialiseStateMachine and register transitions with SetTransition before Process, ToString or
 * OnTimeout are used, since all of them read the machine. Process hands each request to the
 * machine. If that throws, it advances along the error transition and returns a fault response. It
 * raises the terminal notification once the machine reports a terminal state. OnTimeout takes the
 * same error transition, sends a timeout fault toward both source and target through the timeout
 * subject, and then raises the terminal notification.
 */
using System;
using System.Diagnostics;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.State;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.Messaging.Server.Utility;
using BrariVan.Synapse.StateMachine;

namespace BrariVan.Synapse.Messaging.Server.Model.Context
{
    /// <summary>
    ///     Base invocation context.
    /// </summary>
    internal abstract class BaseInvocationContext : DisposableObject, IRequestContext
    {
        #region Fields

        private static readonly ILog Log = LogManager.GetLogger<BaseInvocationContext>();
        /// <summary>
        /// Built on the scheduler given to the constructor and handed to the state machine by
        /// InitialiseStateMachine.
        /// </summary>
        private readonly TaskFactory _factory;
        /// <summary>
        /// Emits this context together with its result whenever a terminal state is reported by
        /// Process or OnTimeout.
        /// </summary>
        private readonly Subject<Tuple<IRequestContext, RequestExecutionResult>> _terminalStateSubject;

        /// <remarks>
        ///     This subject is working because SubscribeTimeout subscribes to it exactly once. If a need to have multiple subscribers arises, this subject will not be bullet-proof.
        /// </remarks>
        private readonly Subject<Response> _timeoutSubject;

        private readonly CancellationTokenSource _token;
        private readonly Stopwatch _stopWatch;
        /// <summary>
        /// Transition taken when processing throws and when the invocation times out. It is set by
        /// InitialiseStateMachine.
        /// </summary>
        private Transition _error;

        private RequestStateMachine _machine;
        private IRequestResponseContext _context;

        #endregion
        
        #region Ctor

        /// <summary>
        /// The elapsed time is measured from construction. The derived context builds its state
        /// machine afterwards through InitialiseStateMachine.
        /// </summary>
        protected BaseInvocationContext(Guid id, IInvocationMetadata invocationMetadata, IApplicationConnection source, TaskScheduler scheduler)
        {
            Id = id;
            InvocationMetadata = invocationMetadata;
            Source = source;
            _factory = new TaskFactory(scheduler);
            _terminalStateSubject = new Subject<Tuple<IRequestContext, RequestExecutionResult>>();
            _timeoutSubject = new Subject<Response>();
            _token = new CancellationTokenSource();
            _stopWatch = Stopwatch.StartNew();
        }

        #endregion

        #region IRequestContext Members

        /// <summary>
        ///     Invocation context id.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        ///     Invocation metadata.
        /// </summary>
        public IInvocationMetadata InvocationMetadata { get; private set; }


        public IApplicationConnection Source { get; private set; }

        /// <summary>
        /// Null until a derived class calls SetTarget.
        /// </summary>
        public IApplicationConnection Target { get; private set; }

        public TimeSpan ElapsedTime
        {
            get
            {
                return _stopWatch.Elapsed;
            }
        }

        public virtual async Task<Response> Process(Request.Request request)
        {
            // A disposed or terminal context ignores further requests and returns null, so callers
            // must handle a null response.
            if (IsDisposed || _machine.IsTerminal)
            {
                Log.WarnFormat("Skipping request because context {0} is in terminal state: {1}", Id, request.Model);
                return null;
            }

            Response response;
            try
            {
                response = await _machine.Process(request);
            }
            catch (System.Exception exception)
            {
                // A failure to advance is only logged, so a fault response is still returned to
                // the request's source.
                try
                {
                    Log.ErrorFormat("Context {0} failed to handle request.", exception, _context.Id);
                    _machine.Advance(_error);
                }
                catch (System.Exception exp)
                {
                    Log.WarnFormat("Failed to advance context {0} to error state on exception. Current state is {1}", exp, _context.Id, _machine.State);
                }

                // When user queries pending tasks report back an exception
                var fault = new FaultMessage(request.Model.Id, exception.Message, exception.StackTrace);
                // The fault is addressed back to request.Source and carries the request model's
                // id, the exception message and the stack trace.
                response = new Response(request.Source, fault);
            }

            // Checked after both success and failure, so a request that drives the machine into a
            // terminal state, directly or through the error transition, raises the notification
            // here.
            if (_machine.IsTerminal)
            {
                NotifyTerminalState();
            }

            return response;
        }

        public IDisposable SubscribeTerminal(IObserver<Tuple<IRequestContext, RequestExecutionResult>> observer)
        {
            return _terminalStateSubject.Subscribe(observer);
        }

        public IDisposable SubscribeTimeout(IObserver<Response> observer)
        {
            return _timeoutSubject.Subscribe(observer);
        }

        #endregion

        /// <summary>
        ///     <see cref="object.ToString" />
        /// </summary>
        /// <returns>
        ///     <see cref="object.ToString" />
        /// </returns>
        public override string ToString()
        {
            // Requires InitialiseStateMachine to have run, since it reads the machine's state.
            return string.Format("Context id={0}, state={1}", Id, _machine.State);
        }

        protected void InitialiseStateMachine(IFiniteState initialState, Transition error)
        {
            // The machine context is built from Source and registered in Anchors, so it is
            // disposed together with this context.
            _context = new InvocationMachineContext(Source);
            Anchors.Add(_context);

            _machine = new RequestStateMachine(_context, initialState, _factory);
            _error = error;
        }

        protected void SetTransition(IFiniteState source, Transition transition, IFiniteState target)
        {
            _machine.RegisterTransition(source, transition, target);
        }

        protected void SetTarget(IApplicationConnection target)
        {
            Target = target;
        }

        protected void OnTimeout(string message)
        {
            try
            {
                Log.DebugFormat("Context {0} time-outed.", _context.Id);
                // Uses the same error transition as Process. If the machine cannot take it, the
                // time-out is still reported below.
                _machine.Advance(_error);
            }
            catch (System.Exception e)
            {
                Log.WarnFormat("Cannot advance invocation state machine {0} to fault state on time-out. Current state is {1}.", e, Id, _machine.State);
            }

            try
            {
                IInvocationMachineContext context;
                // Notifications are sent only when the request context converts to an invocation
                // context, which supplies the id, source and target.
                if (_context.ToInvocationContext(Log, out context))
                {
                    var transit = new FaultMessage(context.Id, message, FaultType.TargetTimeout);
                    NotifyTimeout(new Response(context.Source, transit));
                    // The same fault message is sent twice, once addressed to the source and once
                    // to the target.
                    NotifyTimeout(new Response(context.Target, transit));
                }
            }
            catch (System.Exception e)
            {
                Log.Error("Exception while sending time-out notification", e);
            }

            // Raised even if the advance failed. The result then comes from whatever state the
            // machine is in, for example Unknown if it stayed in a state that is neither fault nor
            // complete.
            NotifyTerminalState();
        }

        private void NotifyTerminalState()
        {
            try
            {
                // Observer exceptions are caught and logged so they do not escape into Process or
                // OnTimeout.
                var tuple = Tuple.Create<IRequestContext, RequestExecutionResult>(this, GetTerminalResult());
                _terminalStateSubject.OnNext(tuple);
            }
            catch (System.Exception exception)
            {
                Log.ErrorFormat("Failed to notify terminal state observers for context {0}", exception, ToString());
            }
        }

        private void NotifyTimeout(Response response)
        {
            try
            {
                _timeoutSubject.OnNext(response);
            }
            catch (System.Exception exception)
            {
                Log.ErrorFormat("Failed to notify timeout observers for timeouted response {0} in state {1}", exception, response.Model.Id, ToString());
            }
        }

        /// <summary>
        /// FaultState gives Fail, CompleteState gives Success, and any other state gives Unknown.
        /// </summary>
        private RequestExecutionResult GetTerminalResult()
        {
            if (_machine.State == FaultState.Instance)
            {
                return RequestExecutionResult.Fail;
            }

            if (_machine.State == CompleteState.Instance)
            {
                return RequestExecutionResult.Success;
            }

            return RequestExecutionResult.Unknown;
        }
    }
}
