/*
 * Resolves a connection request to a live application connection, either through another broker or
 * on this machine. Remote targets go through the multi-machine router and the connectivity model.
 * Local targets reuse an online client, join a launch already in progress for the same
 * application, or launch the application and wait for it to connect. In-flight launches are kept
 * per application in _startingApplications under a lock on that dictionary, and each launch
 * removes itself when it completes. Waiting ends on whichever comes first: the connection appears,
 * the timeout passes, or the launched instance stops running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Environment.Environment;
using BrariVan.Synapse.Messaging.Server.MultiMachine;
using BrariVan.Synapse.Messaging.Server.Utility;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model
{
    internal sealed class ApplicationControlModel : IApplicationControlModel
    {
        private static readonly ILog Log = LogManager.GetLogger<ApplicationControlModel>();

        private readonly IMultiMachineConnectionRouter _machineConnectionRouter;
        private readonly IIdentityProvider _identityProvider;
        private readonly IApplicationControl _applicationControl;
        private readonly IConnectivityModel _connectivityModel;
        private readonly IConsistencyModel _consistencyModel;

        /// <summary>
        /// Pending launch tasks are keyed by application, not instance, so requests for any
        /// instance of an application can join the same launch. An entry is removed once its list
        /// is empty.
        /// </summary>
        private readonly Dictionary<IApplicationReference, List<Task<ApplicationConnectionResponse>>> _startingApplications =
            new Dictionary<IApplicationReference, List<Task<ApplicationConnectionResponse>>>();

        public ApplicationControlModel(
            IMultiMachineConnectionRouter machineConnectionRouter,
            IIdentityProvider identityProvider,
            IApplicationControl applicationControl,
            IConnectivityModel connectivityModel,
            IConsistencyModel consistencyModel)
        {
            _machineConnectionRouter = machineConnectionRouter;
            _identityProvider = identityProvider;
            _applicationControl = applicationControl;
            _connectivityModel = connectivityModel;
            _consistencyModel = consistencyModel;
        }

        public async Task<ApplicationConnectionResponse> ResolveConnectionAsync(
            ApplicationConnectionRequest request)
        {
            var source = request.Source;
            var target = request.Target;

            // A null broker, or this broker's own id, means the target is local.
            if (target.Broker != null && target.Broker.Id != _identityProvider.Id)
            {
                return ResolveMultiMachineConnection(source, target);
            }
            
            return await ResolveLocalConnection(request).ConfigureAwait(false);
        }

        private async Task<ApplicationConnectionResponse> ResolveLocalConnection(ApplicationConnectionRequest connectionRequest)
        {
            var appReference = connectionRequest.Target.Application;

            Task<ApplicationConnectionResponse> result = null;

            // if a start task already exists, just subscribe to the result
            lock (_startingApplications)
            {
                List<Task<ApplicationConnectionResponse>> startTasks;
                // The lookup and the registration of a new launch both happen under the lock. Two
                // concurrent requests for the same application therefore cannot both launch when
                // one could join the other, unless they ask to always launch.
                if (!_startingApplications.TryGetValue(appReference, out startTasks))
                {
                    startTasks = new List<Task<ApplicationConnectionResponse>>();
                }

                // only check for online if we don't want a new process, otherwise just add to existing queue
                if (connectionRequest.LaunchBehaviour != LaunchBehaviour.AlwaysLaunchTarget)
                {
                    // An online client wins and is wrapped in a completed task with IsNewInstance
                    // false. Failing that, the request joins the oldest pending launch of the
                    // application, even when the target names a specific instance.
                    var onlineClient = FindOnlineClient(connectionRequest.Target);
                    result = onlineClient != null
                        ? Task.FromResult(new ApplicationConnectionResponse(onlineClient, false))
                        : startTasks.FirstOrDefault();

                    // DoNotLaunchTarget, with nothing online and nothing pending, fails at once
                    // instead of launching.
                    if (result == null && connectionRequest.LaunchBehaviour == LaunchBehaviour.DoNotLaunchTarget)
                    {
                        throw new ApplicationUnavailableException(connectionRequest.Target,
                            ApplicationUnavailabilityKind.OnlineInstanceUnavailable);
                    }
                }

                // Reached with no result when nothing was online or pending, and always when
                // AlwaysLaunchTarget skipped the lookup, so each such request adds its own launch.
                if (result == null)
                {
                    result = TaskHelper.ScheduleOnThreadPool(
                        async () =>
                        {
                            // AlwaysLaunchTarget asks for a new instance; any other behaviour lets
                            // application control reuse an existing one.
                            var startRequest = new LaunchApplicationRequest(connectionRequest.Target.Application,
                                connectionRequest.Source,
                                connectionRequest.LaunchBehaviour == LaunchBehaviour.AlwaysLaunchTarget
                                    ? ApplicationStartMode.NewInstance
                                    : ApplicationStartMode.NewOrExistingInstance);

                            LaunchApplicationResponse startResponse;
                            try
                            {
                                startResponse = await
                                    _applicationControl.LaunchApplication(startRequest).ConfigureAwait(false);
                            }
                            catch (System.Exception e)
                            {
                                Log.ErrorFormat(
                                    "An error occured while launching {0} with launch behavior {1}",
                                    e,
                                    connectionRequest.Target.Application,
                                    connectionRequest.LaunchBehaviour);
                                // Any launch failure is logged and rethrown as
                                // ApplicationUnavailableException of kind LaunchFailed, with the
                                // original as inner exception, so every waiter on this task sees
                                // the same error.
                                throw new ApplicationUnavailableException(
                                    connectionRequest.Target.Application,
                                    e,
                                    ApplicationUnavailabilityKind.LaunchFailed);
                            }

                            // Waits for the exact instance id returned by the launch, using the
                            // request's timeout.
                            var connection = await WaitForConnectionAsync(
                                    new RunningApplicationReference(startRequest.ApplicationReference,
                                        startResponse.ApplicationInstanceId),
                                    connectionRequest.Timeout)
                                .ConfigureAwait(false);

                            Log.InfoFormat(
                                "Synapse connection established to {0}",
                                connection.ApplicationInstance);

                            return new ApplicationConnectionResponse(connection, startResponse.IsNewApplicationInstanceStarted);
                        });

                    // add new startTask to the queue
                    startTasks.Add(result);
                    // Storing the list again is needed for the first launch of an application,
                    // whose list was only created above.
                    _startingApplications[appReference] = startTasks;

                    // cleanup the startTask queue when operation completes
                    TaskHelper.IgnoreAwait(result.ContinueWith(t =>
                    {
                        // Runs when the launch finishes, whether it succeeded or failed, so the
                        // pending entry is always removed. GetResult rethrows the launch's own
                        // exception rather than an AggregateException.
                        RemoveCompletedLaunchTask(appReference, t);
                        return t.GetAwaiter().GetResult();
                    }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default));
                }
            }

            // Awaited outside the lock, so waiting for a launch never blocks other requests.
            return await result.ConfigureAwait(false);
        }

        /// <summary>
        /// Drops a finished launch task from its application's list, and drops the whole entry once
        /// the list is empty. Later requests then start a fresh launch rather than joining a
        /// finished one.
        /// </summary>
        private void RemoveCompletedLaunchTask(IApplicationReference appReference,
            Task<ApplicationConnectionResponse> task)
        {
            lock (_startingApplications)
            {
                List<Task<ApplicationConnectionResponse>> startTasks;
                if (_startingApplications.TryGetValue(appReference, out startTasks))
                {
                    startTasks.Remove(task);
                    if (startTasks.Count == 0)
                    {
                        _startingApplications.Remove(appReference);
                    }
                }
            }
        }

        private ApplicationConnectionResponse ResolveMultiMachineConnection(
            IApplicationInstanceReference source,
            IApplicationInstanceReference target)
        {
            Log.InfoFormat("Received a multi-machine invocation from {0} to {1}, creating connection", source, target);

            // The loop condition tests before decrementing, so the value 2 allows exactly two
            // attempts: 2 and 1 pass, 0 stops.
            var resolveRetries = 2; // as a workaround to BUG35593
            IApplicationConnection connection = null;
            while (connection == null && resolveRetries-- > 0)
            {
                var transportConnection = _machineConnectionRouter.ResolveConnection(source, target);
                // Each attempt asks the router for a transport connection again before looking up
                // the authenticated application connection on it.
                connection = _connectivityModel.GetAuthenticatedApplicationConnection(target, transportConnection);
                if (connection == null)
                {
                    Log.WarnFormat("Unable to find resolved multi-machine connection to {0}. Trying to resolve it again.", target);
                }
                else
                {
                    Log.InfoFormat("Multi-machine transport connection {0} has been resolved", transportConnection);
                }
            }

            if (connection == null)
                throw new InvalidOperationException($"Multi-machine connection to {{{target}}} cannot be resolved");

            Log.InfoFormat("Synapse established connection {0}", connection);
            return new ApplicationConnectionResponse(connection, false);
        }

        /// <summary>
        /// EnsureApplicationEnabled is called before the lookup, so its check applies even when a
        /// client is already connected.
        /// </summary>
        private IApplicationConnection FindOnlineClient(IApplicationInstanceReference reference)
        {
            _consistencyModel.EnsureApplicationEnabled(reference.Application);
            return _connectivityModel.GetAuthenticatedApplicationConnection(reference);
        }

        private async Task<bool> IsApplicationRunning(RunningApplicationReference runningAppReference, CancellationToken cancellationToken)
        {
            Log.TraceFormat("Checking is running {0}", runningAppReference);
            var state = await _applicationControl.GetApplicationState(runningAppReference).ConfigureAwait(false);
            return state == ApplicationState.Running;
        }

        /// <summary>
        /// Subscribes for the instance's connection, then races it against a timeout task and a
        /// once-a-second poll of the application's state. Completion of the poll task is taken to
        /// mean the instance stopped running.
        /// </summary>
        private async Task<IApplicationConnection> WaitForConnectionAsync(RunningApplicationReference reference, TimeSpan timeout)
        {
            Log.DebugFormat("Waiting for the application {0} to connect with timeout {1}", reference, timeout);

            var timeoutTask = Task.Delay(timeout);
            var completion = new TaskCompletionSource<IApplicationConnection>();

            // The subscription stays open until the final await below has its result, so a
            // connection reported at any point during the wait reaches the completion source.
            using (_connectivityModel.Subscribe(reference, completion.AsObserver()))
            {
                var spinWhileCancellation = new CancellationTokenSource();
                var whileAppIsRunningTask = TaskHelper.SpinWhile(
                    cancellationToken => IsApplicationRunning(reference, cancellationToken),
                    TimeSpan.FromSeconds(1), spinWhileCancellation.Token);

                var completedTask = await Task.WhenAny(
                    completion.Task,
                    timeoutTask, //we don't need to dispose timeouttask, it will suicide
                    whileAppIsRunningTask)
                    .ConfigureAwait(false);

                // Whichever task won, the poll is cancelled and awaited with its cancellation
                // exception swallowed, so no state check keeps running after this method returns.
                spinWhileCancellation.Cancel();
                await whileAppIsRunningTask.IgnoreCancellationException().ConfigureAwait(false);
                
                // TrySetException leaves an already set connection in place. A connection that
                // arrived at the same moment as the timeout or the shutdown therefore still wins.
                if (completedTask == timeoutTask)
                {
                    completion.TrySetException(
                        new TimeoutException($"Application {reference} still not connected after {timeout}"));
                }
                if (completedTask == whileAppIsRunningTask)
                {
                    completion.TrySetException(
                        new ApplicationException($"Application {reference} closed before connected"));
                }

                return await completion.Task.ConfigureAwait(false);
            }
        }
    }
}
