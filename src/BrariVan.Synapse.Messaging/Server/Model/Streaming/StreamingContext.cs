/*
 * Builds the state graph for one streaming invocation. The start state leads to application start,
 * then host request, then subscription response, then ready, and then a data state that alternates
 * with data processed until the stream completes. The single error transition leads from every
 * state to the shared fault state. A target fault leads to the send-fault-target state, whose only
 * exit is that same error transition. The subscription response can also loop back to application
 * start to retry. The host request and data states share the timeout manager and report expiry
 * through OnTimeout.
 */
namespace BrariVan.Synapse.Messaging.Server.Model.Streaming
{
  using System;
  using System.Threading.Tasks;

  using BrariVan.Synapse.StateMachine;

  using Context;
  using Model.State;

  using Request;
  using State;

  using Threading;

  internal class StreamingContext : BaseInvocationContext
  {
    public StreamingContext(Guid id,
                            IInvocationMetadata invocationMetadata,
                            IApplicationConnection source,
                            IApplicationControlModel controlModel,
                            IConsistencyModel consistencyModel,
                            IMetadataModel metadataModel,
                            Settings.IMessagingServerSettings settings,
                            ITimeoutManager timeoutManager,
                            TaskScheduler scheduler)
      : base(id, invocationMetadata, source, scheduler)
    {
      _timeoutManager = timeoutManager;

      // Runs after the base constructor, so base members such as the scheduler-backed context are
      // set up before the states are built.
      InitialiseStateMachine(settings, controlModel, consistencyModel, metadataModel);
    }

    public override string ToString()
    {
      return "Streaming " + base.ToString();
    }

    private void InitialiseStateMachine(Settings.IMessagingServerSettings settings, IApplicationControlModel controlModel, IConsistencyModel consistencyModel, IMetadataModel metadataModel)
    {
      // Transition from StartState
      var startError = new Transition("Error");
      var sendStartRequest = new Transition("Request application start");

      var startState = new StartStreamingState(consistencyModel, settings, sendStartRequest, startError);
      // The start state and the error transition go to the base overload before the other states
      // are created.
      InitialiseStateMachine(startState, startError);

      // Transition from Application start request
      var startTargetResponse = new Transition("Complete application start");

      // This context's SetTarget is passed in so the application start state can hand the chosen
      // target back to it.
      var applicationStartState = new ApplicationStartState(controlModel, metadataModel, SetTarget, startTargetResponse, startError);

      var faultState = FaultState.Instance;

      // Transition from HostRequestState
      var sendResponseReceived = new Transition("Streaming subscription response");

      // The host request state gets the timeout manager and the OnTimeout callback, so it can
      // report when the wait for the subscription response expires.
      var hostRequestState = new StreamingHostRequestState(consistencyModel, _timeoutManager, OnTimeout, sendResponseReceived, startError);

      // Transition from SubscriptionResponse
      var targetReady = new Transition("Streaming target ready");
      var sendTargetFault = new Transition("Send fault to target");
      var retryStartRequest = new Transition("Retry application start");

      // Of the four exits, targetReady continues normally and retryStartRequest sends the flow
      // back through application start and host request.
      var responseState = new StreamingSubscriptionResponseState(targetReady, startError, sendTargetFault, retryStartRequest);

      // Transition from ReadyState
      var streamingReady = new Transition("Streaming source ready");
      var readyState = new StreamingReadyState(streamingReady, startError, sendTargetFault);

      // Transition in DataState
      var dataReceived = new Transition("Streaming data received from target");
      var completed = new Transition("Complete");

      var dataState = new StreamingDataState(consistencyModel, _timeoutManager, OnTimeout, startError, sendTargetFault, completed, dataReceived);

      // Transition in DataProcessedState
      var dataProcessed = new Transition("Streaming data processed by source");
      var dataProcessedState = new StreamingDataProcessedState(dataProcessed, startError, sendTargetFault);

      // Terminal states
      var sendFaultTargetState = new SendFaultTargetState(startError);
      // This shared completion state is reached only through the completed transition from the
      // data state.
      var stateMachineState = CompleteState.Instance;

      SetTransition(startState, sendStartRequest, applicationStartState);
      SetTransition(startState, startError, faultState);

      SetTransition(applicationStartState, startError, faultState);
      SetTransition(applicationStartState, startTargetResponse, hostRequestState);

      SetTransition(hostRequestState, sendResponseReceived, responseState);
      SetTransition(hostRequestState, startError, faultState);

      SetTransition(responseState, startError, faultState);
      // A retry loops back to application start, so the start request and the host request both
      // run again.
      SetTransition(responseState, retryStartRequest, applicationStartState);
      SetTransition(responseState, sendTargetFault, sendFaultTargetState);
      SetTransition(responseState, targetReady, readyState);

      SetTransition(readyState, startError, faultState);
      SetTransition(readyState, streamingReady, dataState);
      SetTransition(readyState, sendTargetFault, sendFaultTargetState);

      SetTransition(dataState, startError, faultState);
      // Each item of data moves to the processed state and then back to data, repeating until
      // completed or a fault.
      SetTransition(dataState, dataReceived, dataProcessedState);
      SetTransition(dataState, completed, stateMachineState);
      SetTransition(dataState, sendTargetFault, sendFaultTargetState);

      SetTransition(dataProcessedState, startError, faultState);
      SetTransition(dataProcessedState, dataProcessed, dataState);
      SetTransition(dataProcessedState, sendTargetFault, sendFaultTargetState);

      // The send-fault-target state has only the error exit, so after a target fault the machine
      // always ends in the fault state.
      SetTransition(sendFaultTargetState, startError, faultState);
    }

    private readonly ITimeoutManager _timeoutManager;
  }
}
