/*
 * Builds the state graph for one point-to-point invocation and wires each state's outgoing
 * transitions. Execution starts at the request state. That state either finishes at once through
 * the backend-completed transition or asks for an application start. The start state leads to the
 * host request state and then to the completion state, which either completes or loops back to
 * application start for a retry. Each of the four states also maps the shared error transition to
 * the fault state.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.Server.Model.Context;
using BrariVan.Synapse.Messaging.Server.Model.PointToPoint.State;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.Model.State;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Synapse.Messaging.Server.StateMachine;
using BrariVan.Synapse.StateMachine;
using BrariVan.Synapse.Threading;

namespace BrariVan.Synapse.Messaging.Server.Model.PointToPoint
{
    internal class InvocationContext : BaseInvocationContext
    {
        private readonly ITimeoutManager _timeManager;

        public InvocationContext(Guid id, IInvocationMetadata invocationMetadata, IApplicationConnection source,
            IConsistencyModel consistencyModel, IMessagingServerSettings settings,
            IApplicationControlModel controlModel,
            IMetadataModel metadataModel, ITimeoutManager timeManager, TaskScheduler scheduler)
            : base(id, invocationMetadata, source, scheduler)
        {
            // Must be assigned before InitializeTransitions runs, because the host request state
            // is built from this field; swapping the two lines would hand it a null timeout
            // manager.
            _timeManager = timeManager;

            InitializeTransitions(settings, controlModel, metadataModel, consistencyModel);
        }

        private void InitializeTransitions(IMessagingServerSettings settings, IApplicationControlModel controlModel, IMetadataModel metadataModel, IConsistencyModel consistencyModel)
        {
            // One error transition object is shared by all four states, so each state needs only
            // one mapping from it to FaultState below.
            var failed = new Transition("Error");
            var completeAppStart = new Transition("Complete application start");
            var invocationHostRequested = new Transition("Complete invocation transition");
            var requestAppStart = new Transition("Request application start");
            var backendCompleted = new Transition("Complete backend invocation transition");
            var completeInvocation = new Transition("Complete");
            var retryAppStart = new Transition("Retry application start");

            var invocationRequestState = new InvocationRequestState(consistencyModel, metadataModel, settings,
                requestAppStart, failed, backendCompleted);
            // Receives the starting state and the shared error transition before the other states
            // exist, so those are attached through the SetTransition calls that follow.
            InitialiseStateMachine(invocationRequestState, failed);

            var startAppState = new ApplicationStartState(controlModel, metadataModel, SetTarget, completeAppStart,
                failed);
            var invocationRequestToHostState = new InvocationHostRequestState(metadataModel, consistencyModel, _timeManager, OnTimeout, invocationHostRequested, failed);
            var complState = new CompleteInvocationState(consistencyModel, completeInvocation, failed, retryAppStart);

            SetTransition(invocationRequestState, requestAppStart, startAppState);
            SetTransition(invocationRequestState, backendCompleted, CompleteState.Instance);
            SetTransition(invocationRequestState, failed, FaultState.Instance);

            SetTransition(startAppState, completeAppStart, invocationRequestToHostState);
            SetTransition(startAppState, failed, FaultState.Instance);

            SetTransition(invocationRequestToHostState, invocationHostRequested, complState);
            SetTransition(invocationRequestToHostState, failed, FaultState.Instance);

            SetTransition(complState, completeInvocation, CompleteState.Instance);
            // Retry returns to the start state, not the request state, so the host request and
            // completion steps run again; nothing here caps how many times this loop repeats.
            SetTransition(complState, retryAppStart, startAppState);
            SetTransition(complState, failed, FaultState.Instance);
        }

        public override string ToString()
        {
            return $"Invocation {base.ToString()}";
        }
    }
}
