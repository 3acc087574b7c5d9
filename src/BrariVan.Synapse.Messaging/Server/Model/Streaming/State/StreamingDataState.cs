/*
 * Dispatches each message arriving while a stream is open by visiting its model with a fresh
 * MessageHandler. The handler checks which connection sent the message, routes it to the other
 * side and chooses the next transition. Data from the target goes to the source and keeps
 * streaming under a new timeout watch, while completion, dispose and data-processed messages
 * finish the flow. Faults are relayed and end in error, and every other message type is a broken
 * flow. Exceptions outside the handler become an internal-error response with the error-response
 * transition.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.Request.Streaming;
using BrariVan.Synapse.Messaging.Server.Model.State;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.StateMachine;
using BrariVan.Synapse.Threading;
using BrariVan.Synapse.Messaging.Server.Utility;

namespace BrariVan.Synapse.Messaging.Server.Model.Streaming.State
{
    internal class StreamingDataState: IFiniteState
    {
        private static readonly ILog Logger = LogManager.GetLogger<StreamingDataState>();

        private readonly IConsistencyModel _consistencyModel;

        private readonly ITimeoutManager _timeoutManager;

        private readonly Action<string> _timeoutCallback;

        private readonly Transition _error;

        private readonly Transition _errorResponse;

        private readonly Transition _complete;

        private readonly Transition _streaming;

        public StreamingDataState(
            IConsistencyModel consistencyModel,
            ITimeoutManager timeoutManager,
            Action<string> timeoutCallback,
            Transition error,
            Transition errorResponse,
            Transition complete,
            Transition streaming)
        {
            _consistencyModel = consistencyModel;
            _timeoutManager = timeoutManager;
            _timeoutCallback = timeoutCallback;
            _error = error;
            _errorResponse = errorResponse;
            _complete = complete;
            _streaming = streaming;
        }

        public Task<Transition> ExecuteAsync(IMachineContext machineContext)
        {
            return TaskHelper.FromResult(Process(machineContext));
        }

        public override string ToString()
        {
            return "[Streaming data state]";
        }

        private Transition Process(IMachineContext machineContext)
        {
            if (!machineContext.ToInvocationContext(Logger, out var context))
            {
                return _error;
            }

            try
            {
                // A new handler is built per message because it keeps the chosen transition in a
                // field. Note the mapping: _errorResponse becomes the handler's _sendError, and
                // _streaming becomes its _data.
                var messageHandler = new MessageHandler(context, _consistencyModel, _timeoutManager, _timeoutCallback,
                    _complete, _errorResponse, _error, _streaming);
                
                return messageHandler.Process();
            }
            catch (System.Exception exception)
            {
                Logger.Error("Failed to proceed. Switching to the fault state", exception);
                // Exceptions escaping the handler itself, such as from constructing it, are
                // answered to the source as an internal error.
                context.Response = exception.HandleException(context.Id, context.Source, FaultType.InternalError);

                return _errorResponse;
            }
        }

        /// <summary>
        /// Visitor whose Visit overloads each decide the routing and store the next transition in
        /// _result for Process to return.
        /// </summary>
        private class MessageHandler : IModelTransitVisitor
        {
            private readonly IInvocationMachineContext _context;
            private readonly IConsistencyModel _consistencyModel;
            private readonly ITimeoutManager _timeoutManager;
            private readonly Action<string> _timeoutCallback;
            private readonly Transition _complete;
            private readonly Transition _sendError;
            private readonly Transition _error;
            private readonly Transition _data;

            /// <summary>
            /// Set inside a Visit overload and returned by Process.
            /// </summary>
            private Transition _result;

            public MessageHandler(
                IInvocationMachineContext context, 
                IConsistencyModel consistencyModel,
                ITimeoutManager timeoutManager, 
                Action<string> timeoutCallback, 
                Transition complete,
                Transition sendError, 
                Transition error, 
                Transition data)
            {
                _context = context;
                _consistencyModel = consistencyModel;
                _timeoutManager = timeoutManager;
                _timeoutCallback = timeoutCallback;

                _complete = complete;
                _sendError = sendError;
                _error = error;
                _data = data;
            }

            public Transition Process()
            {
                // The transition is chosen inside the Visit overload reached through Accept and
                // read back here.
                _context.Request.Model.Accept(this);
                 
                return _result;
            }

            /// <summary>
            /// Completion must come from the target. It is relayed to the source and ends the
            /// stream with _complete.
            /// </summary>
            public void Visit(IStreamingCompleteResponse response)
            {
                if (_context.Request.CheckOrigin(_context.Target, Logger))
                {
                    Logger.DebugFormat("Processing complete request {0}, passing message to the host", response.Id);
                    _context.Response = new Request.Response(_context.Source, response);
                    _result = _complete;
                }
                else
                {
                    _result = _context.FaultBrokenFlow(Logger, _sendError);
                }
            }

            public void Visit(IStreamingDataResponse response)
            {
                _result = ProcessData(response, _context);
            }

            /// <summary>
            /// Dispose travels the other way: it must come from the source and is relayed to the
            /// target, also ending with _complete.
            /// </summary>
            public void Visit(IStreamingDisposeRequest request)
            {
                if (_context.Request.CheckOrigin(_context.Source, Logger))
                {
                    Logger.DebugFormat("Processing dispose request {0}, passing message to the host", request.Id);
                    _context.Response = new Request.Response(_context.Target, request);
                    _result = _complete;
                }
                else
                {
                    _result = _context.FaultBrokenFlow(Logger, _sendError);
                }
            }

            /// <summary>
            /// A data-processed acknowledgement received in this state also comes from the source
            /// and goes to the target, and here it leads to _complete rather than continued
            /// streaming.
            /// </summary>
            public void Visit(IStreamingDataProcessedResponse response)
            {
                if (_context.Request.CheckOrigin(_context.Source, Logger))
                {
                    Logger.DebugFormat("Processing data processed request {0}, passing message to the host", response.Id);
                    _context.Response = new Request.Response(_context.Target, response);
                    _result = _complete;
                }
                else
                {
                    _result = _context.FaultBrokenFlow(Logger, _sendError);
                }
            }

            /// <summary>
            /// A fault may come from either side and is relayed to the opposite one: from the
            /// target it goes to the source, and from any other sender it goes to the target. The
            /// flow then ends with _error.
            /// </summary>
            public void Visit(IFaultMessage response)
            {
                var connection = _context.Request.CheckOrigin(_context.Target, Logger)
                    ? _context.Source
                    : _context.Target;
                
                _context.Response = new Request.Response(connection, response);
                _result = _error;
            }

            public void Visit(IStreamingReadyResponse response)
            {
                NotSupported();
            }

            public void Visit(IStreamingSubscriptionResponse response)
            {
                NotSupported();
            }

            public void Visit(IStreamingRequest response)
            {
                NotSupported();
            }

            public void Visit(Authentication.IAuthenticationRequest request)
            {
                NotSupported();
            }

            public void Visit(Discovery.IDiscoveryResponse response)
            {
                NotSupported();
            }

            public void Visit(Discovery.IDiscoverByActionRequest request)
            {
                NotSupported();
            }

            public void Visit(Discovery.IDiscoverByApplicationRequest request)
            {
                NotSupported();
            }

            public void Visit(Discovery.IDiscoverByParametersRequest request)
            {
                NotSupported();
            }

            public void Visit(Request.PointToPoint.IActionInvocationResponse response)
            {
                NotSupported();
            }

            public void Visit(Request.PointToPoint.IActionInvocationRequest response)
            {
                NotSupported();
            }

            /// <summary>
            /// Shared outcome for every message type not expected mid-stream, such as opening,
            /// ready or subscription messages and all non-streaming models: the flow is faulted as
            /// broken and _sendError is chosen.
            /// </summary>
            private void NotSupported()
            {
                _result = _context.FaultBrokenFlow(Logger, _sendError);
            }

            /// <summary>
            /// Handles one data item from the target. It checks the sender, checks the output
            /// message against the source application and its serialization info, addresses the
            /// item to the source, and starts a new timeout watch before returning _data so
            /// streaming continues.
            /// </summary>
            private Transition ProcessData(
                IStreamingDataResponse response, 
                IInvocationMachineContext context)
            {
                var id = response.Id;
                
                Logger.DebugFormat("Processing StreamingDataResponse, request id={0}", id);

                try
                {
                    if (!context.Request.CheckOrigin(context.Target, Logger))
                    {
                        return context.FaultBrokenFlow(Logger, _sendError);
                    }

                    var source = context.Source;
                    var origin = source.ApplicationInstance.Application;

                    // The check uses the receiving side, the source application and its
                    // serialization settings. Any throw lands in the catch below with an
                    // internal-error response.
                    _consistencyModel.CheckMessage(origin, response.OutputMessage,
                        source.Settings.SerializationInfo, response.OutputMessageData);

                    context.Response = new Request.Response(context.Source, response);

                    var timeout = context.Timeout;
                    // A fresh watch runs on context.Timeout for each item. Its subscription is
                    // stored on the context so the data-processed state can dispose it once the
                    // item is acknowledged.
                    context.TimeoutSubscription = _timeoutManager.StartWatch(timeout, t =>
                    {
                        _timeoutCallback($"Streaming item not handled in the given timeframe {t}");
                    }, timeout);

                    return _data;
                }
                catch (System.Exception exception)
                {
                    Logger.ErrorFormat("Failed to complete streaming data response id={0}", exception, response.Id);
                    
                    // The fault uses the item's id rather than the context id and is addressed to
                    // the source, and _sendError is returned.
                    context.Response = exception.HandleException(id, _context.Source, FaultType.InternalError);

                    return _sendError;
                }
            }
        }
    }
}
