/*
 * Runs the state machine for one request-response exchange. Process queues each request on a
 * TaskConsumerProducer built on the supplied TaskFactory. Its consumer, Execute, drives the
 * current state with the shared context until a state produces a response.
 */
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.Messaging.Server.Utility;
using BrariVan.Synapse.StateMachine;

namespace BrariVan.Synapse.Messaging.Server.Model.State
{
    internal sealed class RequestStateMachine : StateMachine<IFiniteState>
    {
        private static readonly ILog Logger = LogManager.GetLogger<RequestStateMachine>();

        private readonly IRequestResponseContext _context;
        private readonly TaskConsumerProducer<Request.Request, Request.Response> _producer;

        public RequestStateMachine(IRequestResponseContext context, IFiniteState initialState, TaskFactory factory) : base(initialState)
        {
            _context = context;
            _producer = new TaskConsumerProducer<Request.Request, Request.Response>(factory, Execute);
        }

        public Task<Request.Response> Process(Request.Request request)
        {
            Logger.DebugFormat("Request processing: model '{0}', source '{1}'", request.Model, request.Source);
            return _producer.Enqueue(request);
        }

        private async Task<Request.Response> Execute(Request.Request request)
        {
            _context.Request = request;
            // Clearing the previous Response is what lets the loop below tell whether this request
            // produced a response of its own.
            _context.Response = null;
            Transition transition;
            do
            {
                transition = await State.ExecuteAsync(_context);
            } while (!Advance(transition) && _context.Response == null);
            return _context.Response;
        }
    }
}
