/*
 * Answers three kinds of discovery request (by application, by exported action, and by input and
 * output message types) with a DiscoveryResponse listing the candidate providers the caller may
 * invoke. Each public entry point starts its handler on the supplied scheduler. The handler
 * selects exported actions from the metadata dictionary and drops those the caller's application
 * does not import, unless the caller is the super user. It turns each remaining action into
 * per-broker candidates through CreateDiscoveryCandidate and PostProcess. GetAvailableCandidates
 * then keeps candidates that have online or remote instances and asks application control about
 * the rest, while exceptions inside the handler's try block become fault responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Environment.Environment;
using BrariVan.Synapse.Messaging.Server.Model.Request;
using BrariVan.Synapse.Messaging.Server.RemoteDiscovery;
using BrariVan.Synapse.Messaging.Server.Settings;
using BrariVan.Synapse.Model.Attributes;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Messaging.Server.Model.Discovery
{
    internal sealed class DiscoveryModel : IDiscoveryModel
    {
        private static readonly ILog Logger = LogManager.GetLogger<DiscoveryModel>();

        /// <summary>
        /// Every handler is started through this factory, so each one begins on the scheduler
        /// passed to the constructor.
        /// </summary>
        private readonly TaskFactory _taskFactory;
        /// <summary>
        /// Its Id identifies the local broker; instances and candidates whose broker is null or
        /// carries this Id count as local.
        /// </summary>
        private readonly IIdentityProvider _identityProvider;
        private readonly IMetadataModel _metadataModel;
        private readonly IConnectivityModel _connectivityModel;
        private readonly IMessagingServerSettings _settings;
        private readonly IApplicationControl _applicationControl;
        /// <summary>
        /// Supplies instances connected to other brokers and the machine names of those brokers.
        /// </summary>
        private readonly IRemoteBrokersMap _remoteBrokersMap;

        public DiscoveryModel(
            IIdentityProvider identityProvider, 
            TaskScheduler scheduler, 
            IMetadataModel model,
            IConnectivityModel connectivityModel,
            IMessagingServerSettings settings,
            IApplicationControl applicationControl,
            IRemoteBrokersMap remoteBrokersMap)
        {
            _taskFactory = new TaskFactory(scheduler);

            _identityProvider = identityProvider;
            _metadataModel = model;
            _connectivityModel = connectivityModel;
            _settings = settings;
            _applicationControl = applicationControl;
            _remoteBrokersMap = remoteBrokersMap;
        }

        public Task<Response> HandleDiscoveryRequestAsync(IDiscoverByApplicationRequest discoveryRequest, IApplicationConnection connection)
        {
            // StartNew with an async lambda yields a Task<Task<Response>>; Unwrap returns the
            // inner task, so callers await the finished response and not just the start of the
            // handler.
            return _taskFactory.StartNew(() => HandleDiscoveryRequest(discoveryRequest, connection)).Unwrap();
        }

        public Task<Response> HandleDiscoveryRequestAsync(IDiscoverByActionRequest discoveryRequest, IApplicationConnection connection)
        {
            return _taskFactory.StartNew(() => HandleDiscoveryRequest(discoveryRequest, connection)).Unwrap();
        }

        public Task<Response> HandleDiscoveryRequestAsync(IDiscoverByParametersRequest discoveryRequest, IApplicationConnection connection)
        {
            return _taskFactory.StartNew(() => HandleDiscoveryRequest(discoveryRequest, connection)).Unwrap();
        }

        private static void LogDiscoveryRequest(IDiscoverByApplicationRequest discoveryRequest, Guid id)
        {
            Logger.InfoFormat("Handling DiscoverByApplicationRequest: id={0}", id);
            Logger.InfoFormat("DiscoverByApplicationRequest.Application: {0}", discoveryRequest.Application);
        }

        private static void LogDiscoveryRequest(IDiscoverByActionRequest discoveryRequest, Guid id)
        {
            Logger.InfoFormat("Handling DiscoverByActionRequest: id={0}", id);
            Logger.InfoFormat("DiscoverByActionRequest.Action: {0}", discoveryRequest.Action.Name);
        }

        private static void LogDiscoveryRequest(IDiscoverByParametersRequest discoveryRequest, Guid id)
        {
            // Returning early when info logging is off skips the ToString calls on both message
            // references.
            if (!Logger.IsInfoEnabled)
            {
                return;
            }

            string inputMessage = discoveryRequest.InputMessage.ToString();
            // The handler treats a null output message as matching any output, so it is logged as
            // "*".
            string outputMessage = discoveryRequest.OutputMessage == null ? "*" : discoveryRequest.OutputMessage.ToString();

            Logger.InfoFormat("Handling DiscoverByParametersRequest: id={0}", id);
            Logger.InfoFormat("DiscoverByParametersRequest.InputMessage: {0}, OutputMessage: {1}",
                inputMessage,
                outputMessage);
        }

        private async Task<Response> HandleDiscoveryRequest(IDiscoverByApplicationRequest discoveryRequest, IApplicationConnection applicationConnection)
        {
            Guid id = discoveryRequest.Id;
            LogDiscoveryRequest(discoveryRequest, id);

            try
            {
                IApplicationInstanceReference userInstance = applicationConnection.ApplicationInstance;
                Logger.DebugFormat("Processing {0} by {1}", discoveryRequest, userInstance);

                IMetadataDictionary dictionary = _metadataModel.Metadata;
                IApplicationReference applicationReference = discoveryRequest.Application;
                IService service = dictionary.GetService(applicationReference);

                // A missing service becomes an InvalidOperationException, which the catch below
                // turns into an InternalError fault response.
                if (service == null)
                {
                    throw new InvalidOperationException(string.Format("Application reference '{0}' not found",
                        applicationReference));
                }

                // For each exported action the caller may use, CreateDiscoveryCandidate yields one
                // candidate per broker; candidates left with no instances are discarded.
                var candidates = service.ExportedActions
                    .Where(action => ActionIsAvailable(applicationReference, action, userInstance.Application))
                    .SelectMany(action => CreateDiscoveryCandidate(applicationReference, action, userInstance, discoveryRequest.DiscoveryLocation), (action, candidate) => new {action, candidate})
                    .Where(e => e.candidate.Instances.Any())
                    .Select(e => e.candidate);

                // The query is lazy, so ToArray runs the metadata and connectivity lookups here,
                // inside the try, and their exceptions also become fault responses.
                var available = await GetAvailableCandidates(candidates.ToArray());

                Logger.InfoFormat("Found {0} candidates, discovery response id={1}", available.Length, id);
                var response = new DiscoveryResponse(id, available);
                return new Response(applicationConnection.Connection, response);
            }
            catch (System.Exception exception)
            {
                // The failure is logged with its exception, and HandleException builds the reply
                // for the same request id, so the caller receives a fault response instead of an
                // exception.
                Logger.ErrorFormat("Failed to handle discovery by application request id={0}", exception, discoveryRequest.Id);
                return exception.HandleException(id, applicationConnection, FaultType.InternalError);
            }
        }

        private async Task<Response> HandleDiscoveryRequest(IDiscoverByActionRequest discoveryRequest, IApplicationConnection applicationConnection)
        {
            Guid id = discoveryRequest.Id;
            LogDiscoveryRequest(discoveryRequest, id);

            try
            {
                IApplicationInstanceReference userInstance = applicationConnection.ApplicationInstance;
                Logger.DebugFormat("Processing {0} by {1}", discoveryRequest, userInstance);

                IMetadataDictionary dictionary = _metadataModel.Metadata;
                IActionReference targetAction = discoveryRequest.Action;

                // Every application's exported actions are scanned for ones equal to the requested
                // action, so an action exported by several applications yields candidates for each
                // of them.
                var candidates = dictionary.GetApplications()
                    .SelectMany(application => dictionary.GetService(application).ExportedActions, (application, action) => new { application, action })
                    .Where(e => e.action.Equals(targetAction))
                    .Where(e => ActionIsAvailable(e.application, e.action, userInstance.Application))
                    .SelectMany(e => CreateDiscoveryCandidate(e.application, e.action, userInstance, discoveryRequest.DiscoveryLocation), (e, candidate) => new { e, candidate })
                    .Where(e => e.candidate.Instances.Any())
                    .Select(e => e.candidate);

                var available = await GetAvailableCandidates(candidates.ToArray());

                Logger.InfoFormat("Found {0} candidates, Discovery response id={1}", available.Length, id);
                var response = new DiscoveryResponse(id, available);
                return new Response(applicationConnection, response);
            }
            catch (System.Exception exception)
            {
                Logger.ErrorFormat("Failed to handle discovery by action request id={0}", exception, discoveryRequest.Id);
                return exception.HandleException(id, applicationConnection, FaultType.InternalError);
            }
        }

        private async Task<Response> HandleDiscoveryRequest(IDiscoverByParametersRequest discoveryRequest, IApplicationConnection applicationConnection)
        {
            Guid id = discoveryRequest.Id;
            LogDiscoveryRequest(discoveryRequest, id);

            try
            {
                var userInstance = applicationConnection.ApplicationInstance;
                Logger.DebugFormat("Processing {0} by {1}, ", discoveryRequest, userInstance);

                IMetadataDictionary dictionary = _metadataModel.Metadata;
                IMessageReference inputMessage = discoveryRequest.InputMessage;
                IMessageReference outputMessage = discoveryRequest.OutputMessage;

                // Actions without metadata are skipped. The input message must equal the requested
                // one, and a null requested output matches any output. Example: a request with
                // input X and no output matches actions X→Y and X→Z but not W→Y.
                var candidates = dictionary.GetApplications()
                    .SelectMany(application => dictionary.GetService(application).ExportedActions, (application, action) => new { application, action })
                    .Select(e => new { e, actionMetadata = dictionary.GetAction(e.action, e.application) })
                    .Where(e => e.actionMetadata != null)                
                    .Where(e => inputMessage.Equals(e.actionMetadata.InputMessage))
                    .Where(e => outputMessage == null || outputMessage.Equals(e.actionMetadata.OutputMessage))
                    .Where(e => ActionIsAvailable(e.e.application, e.e.action, userInstance.Application))
                    .SelectMany(e => CreateDiscoveryCandidate(e.e.application, e.e.action, userInstance, discoveryRequest.DiscoveryLocation), (e, candidate) => new { e, candidate })
                    .Where(e => e.candidate.Instances.Any())
                    .Select(e => e.candidate);

                var available = await GetAvailableCandidates(candidates.ToArray());

                Logger.InfoFormat("Found {0} candidates, Discovery response id={1}", available.Length, id);
                var response = new DiscoveryResponse(id, available);
                return new Response(applicationConnection, response);
            }
            catch (System.Exception exception)
            {
                Logger.ErrorFormat("Failed to handle discovery by parameters request id={0}", exception, discoveryRequest.Id);
                return exception.HandleException(id, applicationConnection, FaultType.InternalError);
            }
        }

        private IEnumerable<DiscoveryCandidate> CreateDiscoveryCandidate(IApplicationReference application, IActionReference action, IApplicationInstanceReference userInstance, DiscoveryLocation discoveryLocation)
        {
            // Only local instances are taken from the connectivity model: those with no broker or
            // with the local broker's Id.
            var instances = _connectivityModel.GetInstances(application).Where(x => x.Broker == null || x.Broker.Id == _identityProvider.Id).ToArray();

            // When no local instance is connected, instance 0 of the application is used so the
            // action can still be offered. PostProcess removes it when the caller is that same
            // application, and GetAvailableCandidates decides whether such an offline candidate is
            // kept.
            if (instances.Length == 0)
            {
                instances = new IApplicationInstanceReference[] { new ApplicationInstanceReference(application, 0) };
            }

            if (discoveryLocation.HasFlag(DiscoveryLocation.Remote))
            {
                // Instances that any remote broker reports for this application are appended, and
                // Distinct drops duplicates of entries already present.
                var remoteInstances = _remoteBrokersMap.RemoteBrokers.SelectMany(x => x.ConnectedApps).Where(x => application.Equals(x.Application));
                instances = instances.Concat(remoteInstances).Distinct().ToArray();
            }

            // Action metadata is looked up with the target application that exports the action.
            // Timeout, streaming flag and message types all come from this lookup.
            var actionMetadata = _metadataModel.Metadata.GetAction(action, application);
            // The configured timeout for this action, in milliseconds, becomes the candidate's
            // ActionTimeout.
            int actionTimeout = _settings.GetActionTimeoutMs(actionMetadata);

            // The action counts as streaming exactly when its metadata carries an
            // IStreamingActionAttribute.
            bool isStream = AttributeHelper.ReadActionAttribute<IStreamingActionAttribute>(actionMetadata) != null;

            // Grouping by broker gives one candidate per broker. Example: local instances A:1 and
            // A:2 with no broker, plus A:5 on remote broker R, give two candidates: instances
            // {1,2} with no broker and an empty machine name, and instance {5} on R with R's
            // machine name.
            var candidates = instances
                .GroupBy(x => x.Broker)
                .Select(group => new DiscoveryCandidate(
                    group.Key,
                    GetMachineName(group.Key),
                    application,
                    action,
                    actionMetadata.InputMessage,
                    actionMetadata.OutputMessage,
                    isStream,
                    TimeSpan.FromMilliseconds(actionTimeout),
                    group.Select(x => x.Instance)
                    ));

            return PostProcess(candidates, discoveryLocation, userInstance);
        }

        private bool ActionIsAvailable(IApplicationReference applicationReference, IActionReference actionReference, IApplicationReference user)
        {
            // The super user, matched by object identity rather than equality, may use every
            // action without importing it.
            if (ReferenceEquals(user, _metadataModel.Metadata.SuperUser))
            {
                return true;
            }

            var service = _metadataModel.Metadata.GetService(user);

            // Otherwise the caller's service must import this action from exactly this
            // application; importing the same action from another application does not count.
            return service.ImportedActions.Where(x => Equals(x.Application, applicationReference)).SelectMany(x => x.Actions).Contains(actionReference);
        }

        /// <summary>
        /// Returns candidates with at least 1 instance online. If candidate has no online instances - request state from
        /// Application Control for corresponding application and return updated candidates.
        /// </summary>
        private async Task<DiscoveryCandidate[]> GetAvailableCandidates(DiscoveryCandidate[] candidates)
        {
            // Candidates with an online instance, or on a remote broker, pass without a check.
            var result = candidates.Where(x => x.HasOnlineInstances || IsRemote(x));

            // Only local candidates with no online instance are sent to application control.
            DiscoveryCandidate[] offlineCandidates = candidates.Where(x => !x.HasOnlineInstances && !IsRemote(x)).ToArray();

            if (offlineCandidates.Any())
            {
                // Each application is asked about only once. Candidates whose application comes
                // back available are joined back in, so several offline candidates of one
                // application are either all kept or all dropped.
                var availableApps = await _applicationControl.FilterAvailable(
                    offlineCandidates.Select(x => x.Application).Distinct().ToArray());

                result = result.Concat(
                    availableApps.Join(offlineCandidates,
                        x => x,
                        y => y.Application,
                        (x, y) => y));
            }

            return result.ToArray();
        }

        private bool IsRemote(IDiscoveryCandidate candidate)
        {
            // A null broker means local, so such a candidate is never remote.
            return candidate.Broker != null && candidate.Broker.Id != _identityProvider.Id;
        }

        private IEnumerable<DiscoveryCandidate> PostProcess(IEnumerable<DiscoveryCandidate> candidates, DiscoveryLocation type, IApplicationInstanceReference userInstance)
        {
            // Collects local and remote candidates. At the end they are merged on every field
            // except instances, their instance lists are unioned without duplicates, and
            // candidates left with no instances are dropped.
            var result = new List<DiscoveryCandidate>();

            // A null broker is keyed as the local Id, so candidates with no broker and those
            // naming the local broker fall into the same group.
            var indexed = candidates.ToLookup(
                x => x.Broker == null ? _identityProvider.Id : x.Broker.Id);

            // Local candidates are included only when Local discovery is requested, and they are
            // rebuilt with no broker and an empty machine name.
            if (indexed.Contains(_identityProvider.Id) &&
                type.HasFlag(DiscoveryLocation.Local))
            {
                var localCandidate = indexed[_identityProvider.Id].ToArray();

                // When the caller's own application is a candidate, instance 0 and the caller's
                // own instance are removed, so a caller is not offered itself. Example: for caller
                // A:3, local candidate A with {0,1,3} becomes {1}, while one with only {3} becomes
                // empty and is dropped by the merge.
                var restrictedInstancesOfUserApplication = new[] { 0, userInstance.Instance };
                // this is the most dramatic case: if our candidates are candidates to ourselfs we shall filter instances
                result.AddRange(localCandidate.Select(candidate => userInstance.Application.Equals(candidate.Application)
                    ? new DiscoveryCandidate(
                        null,
                        string.Empty,
                        candidate.Application,
                        candidate.Action,
                        candidate.InputMessage,
                        candidate.OutputMessage,
                        candidate.IsStream,
                        candidate.ActionTimeout,
                        candidate.Instances.Except(restrictedInstancesOfUserApplication))
                    : new DiscoveryCandidate(
                        null,
                        string.Empty,
                        candidate.Application,
                        candidate.Action,
                        candidate.InputMessage,
                        candidate.OutputMessage,
                        candidate.IsStream,
                        candidate.ActionTimeout,
                        candidate.Instances)));
            }

            // Remote candidates are added unchanged when Remote discovery is requested.
            if (type.HasFlag(DiscoveryLocation.Remote))
            {
                var remoteCandidates = indexed.Where(x => x.Key != _identityProvider.Id).SelectMany(x => x);
                result.AddRange(remoteCandidates);
            }

            // merge results (it shall not happen, but let's ensure uniqueness)
            return  result.GroupBy(x => new {x.Broker, x.Application, x.MachineName, x.Action, x.InputMessage, x.OutputMessage, x.IsStream, x.ActionTimeout})
                        .Select(x => 
                            new DiscoveryCandidate(
                                x.Key.Broker,
                                x.Key.MachineName,
                                x.Key.Application,
                                x.Key.Action,
                                x.Key.InputMessage,
                                x.Key.OutputMessage,
                                x.Key.IsStream,
                                x.Key.ActionTimeout,
                                x.SelectMany(candidate => candidate.Instances).Distinct()))
                        .Where(x => x.Instances.Any())
                        .ToArray();
        }

        private string GetMachineName(IBrokerReference broker)
        {
            // Local candidates have no broker and therefore no machine name.
            if (broker == null)
            {
                return string.Empty;
            }

            IRemoteBrokerInfo info;
            // A broker missing from the remote map also yields an empty name rather than an error.
            if (!_remoteBrokersMap.TryGetRemoteBroker(broker.Id, out info))
            {
                return string.Empty;
            }

            return info.MachineName;
        }
    }
}
