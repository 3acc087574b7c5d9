/*
 * Answers two kinds of request on a client connection: Query1 returns the intent actions that can
 * take a given intent, and Invoke1 runs one chosen action with it. Both read the current intents
 * map and metadata dictionary from the metadata service and turn the intent parameters into a
 * key-to-values dictionary. They then build the action's input message by pairing an
 * IntentFieldReader with the shared IntentSerializer. Query1 also asks the messaging facade to
 * discover live instances of each action. Initialize opens the connection, passing this host in
 * its configuration, and Dispose closes it; Dispose does nothing if Initialize never ran.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Model.References;
using BrariVan.Toolbar.Opus.Service.Contracts;
using BrariVan.Toolbar.Opus.Service.Model;
using BrariVan.Toolbar.Opus.Service.Serialization;
using ActionReference = BrariVan.Synapse.Model.References.ActionReference;
using ApplicationReference = BrariVan.Synapse.Model.References.ApplicationReference;

namespace BrariVan.Toolbar.Opus.Service.Core
{
  internal sealed class OpusActionHost : IService1ActionHost, IDisposable
  {
    private static readonly ILog Log = LogManager.GetLogger(typeof(OpusActionHost));

    private readonly IMessagingFacade _messagingFacade;
    private readonly IMetadataService _metadataService;
    /// <summary>
    /// Used for an invocation when the action carries no timeout attribute; see
    /// GetInvocationTimeout.
    /// </summary>
    private readonly TimeSpan _defaultInvocationTimeout;

    private readonly IIntentSerializer _intentSerializer;
    private readonly IConnectionFactory _connectionFactory;
    /// <summary>
    /// Set by Initialize and null until then, which is why Dispose uses a null-conditional call.
    /// </summary>
    private IService1Client _connection;

    internal OpusActionHost(IMetadataService metadataService, TimeSpan defaultInvocationTimeout,
      IMessagingFacade messagingFacade, IConnectionFactory connectionFactory)
    {
      _metadataService = metadataService;
      _defaultInvocationTimeout = defaultInvocationTimeout;
      _messagingFacade = messagingFacade;
      _connectionFactory = connectionFactory;

      // Built once here from the same metadata service and reused by every request.
      _intentSerializer = new IntentSerializer(_metadataService);

      Log.Info("New OpusService instance created");
    }


    public async Task Initialize()
    {
      // CancellationToken.None means the connect cannot be cancelled from here; it ends only by
      // completing or failing.
      _connection = await _connectionFactory.Connect<IService1Client>(new Service1ClientConfig(this), CancellationToken.None).ConfigureAwait(false);
    }

    public void Dispose()
    {
      _connection?.Dispose();
    }

    /// <summary>
    /// Checks every configured intent action in turn and keeps those that pass three tests: the
    /// requester can resolve the action, a message can be built from the intent, and an instance of
    /// the action's own application is discovered.
    /// </summary>
    public async Task<IntentActionsMessage1> Query1(IntentMessage1 message, IInvocationContext context)
    {
      Log.InfoFormat("Executing Opus Query request with parameters {{{0}}}", FormatParameters(message.Parameters));

      try
      {
        // VerifyIntent only logs, so blank, empty or duplicate keys never stop the query.
        VerifyIntent(message);

        var user = GetRequestingApplication(context);
        // Duplicate keys collapse here: the last parameter with a given key wins.
        var intentDictionary = CreateIntentDictionary(message);
        var result = new List<IntentActionMessage1>();

        // The intents map is read once per query, while the metadata dictionary below is read
        // again for each action.
        var intentsMap = _metadataService.CurrentIntentsMap;

        foreach (var actionMap in intentsMap.Actions)
        {
          // Each action gets its own try block, so a failure drops only that action and logs an
          // error naming its description.
          try
          {
            var actionReference = actionMap.ActionReference;
            var applicationReference = actionMap.ApplicationReference;
            // Resolved for the requesting application; a null result is turned into an
            // OpusException, which the catch below logs before moving on.
            var action = _metadataService.CurrentMetadataDictionary.GetAction(actionReference, user);
            if (action == null)
              throw new OpusException(string.Format("Unknown action reference specified in IntentsMap: {0}", actionReference));

            var messageReference = action.InputMessage;

            if (!actionMap.MapMessage(messageReference).ContainsIntentKeys(intentDictionary.Keys))
              continue;

            // Building is a trial run: an OpusException during serialization drops this action
            // with a warning, without failing the query.
            byte[] binaryMessage;
            if (!TryBuildMessageFromIntent(actionMap, messageReference, intentDictionary, out binaryMessage))
              continue;

            // There is no inverse IntentMap.MapAction() so we can't map an Action to a ApplicationReference and ActionReference.
            // Currently, the Synapse Actions and Intent Actions share the same names. So an Intent Action defined with one 
            // ActionReference can be executed by other Applications that contain the same ApplicationReference. This check
            // just makes sure the ApplicationStrongName of any instance is not the same as the ApplicationStrongName of the
            // Intent Action's ApplicationReference, thus not including this Intent Action in the list that the Toolbar will
            // display.
            var discoveryCandidates = await _messagingFacade.Discover(actionReference, user).ConfigureAwait(false);
            // Keeps the action only if some discovered instance maps to the action's own
            // application reference. For example, instances from applications B and C against a
            // map entry for A skip it, and an empty discovery result also skips it because All is
            // true on an empty sequence.
            if (discoveryCandidates.All(x => !Equals(MetadataModelMapper.ToMetadataModel(x.Application), applicationReference)))
              continue;

            // Invoke1 gets these names back and splits them on dots, taking the last two tokens as
            // name and number, so these ToString forms are what the parse methods receive.
            var toolbarIntent = new IntentActionMessage1.Builder()
              .SetActionFullName(actionMap.ActionReference.ToString())
              .SetApplicationFullName(actionMap.ApplicationReference.ToString())
              .SetDescription(actionMap.Description)
              .Build();

            result.Add(toolbarIntent);
          }
          catch (Exception e)
          {
            Log.ErrorFormat("Unhandled exception while trying to map intent to '{0}'", e, actionMap.Description);
          }
        }

        Log.InfoFormat("Discovered {0} actions available in Synapse: {1}", result.Count,
          string.Join(", ", result.Select(a => a.Description)));

        return new IntentActionsMessage1.Builder()
          .SetActions(result)
          .Build();
      }
      catch (Exception e)
      {
        // Any failure outside the per-action loop, including an unknown requester, yields an empty
        // action list rather than an exception.
        Log.Error("Failed to handle Opus Query request", e);
        return new IntentActionsMessage1.Builder()
          .SetActions(Enumerable.Empty<IntentActionMessage1>())
          .Build();
      }
    }

    /// <summary>
    /// Reports the outcome only as a flag. Every exception, from parsing the names through the
    /// remote invocation, is logged and turns into IsSuccess false.
    /// </summary>
    public async Task<InvocationResultMessage1> Invoke1(InvocationContextMessage1 message, IInvocationContext context)
    {
      Log.DebugFormat("Executing Opus Invoke request with parameters {{{0}}} as action {1} of application {2}",
        FormatParameters(message.Intent.Parameters),
        message.Action.ActionFullName,
        message.Action.ApplicationFullName);

      var success = true;

      try
      {
        // Unlike Query1, the requester is resolved before the intent is verified, so an unknown
        // requester fails the request first.
        var user = GetRequestingApplication(context);
        VerifyIntent(message.Intent);
        await InvokeActionOrDie(message, user).ConfigureAwait(false);
      }
      catch (Exception e)
      {
        Log.Error("Failed to handle Opus Invoke request", e);
        success = false;
      }

      return new InvocationResultMessage1.Builder()
        .SetIsSuccess(success)
        .Build();
    }

    private static string FormatDictionary(IIntentDictionary intentDictionary)
    {
      return string.Join(", ", intentDictionary.Select(x => x.Key));
    }

    /// <summary>
    /// Logs keys only; VerifyIntent logs the values at trace level.
    /// </summary>
    private static string FormatParameters(IEnumerable<IntentParameterMessage1> parameters)
    {
      return string.Join(", ", parameters.Select(x => x.Key));
    }

    /// <summary>
    /// Never rejects an intent: a blank key, a key with no values and a repeated key each just
    /// produce a warning.
    /// </summary>
    private static void VerifyIntent(IntentMessage1 intent)
    {
      Log.Debug("Verifying intent parameters...");
      // Tracks keys seen so far; Add returns false from the second occurrence of a key on.
      var hashSet = new HashSet<string>();
      foreach (var p in intent.Parameters)
      {
        if (string.IsNullOrWhiteSpace(p.Key))
          Log.Warn("Intent has empty key(s)");
        if (!p.Values.Any())
          Log.WarnFormat("Intent key {0} has empty value(s)", p.Key);
        if (!hashSet.Add(p.Key))
          Log.WarnFormat("Intent key {0} has duplicate(s)", p.Key);

        Log.TraceFormat("Intent key={0}, values=[{1}]", p.Key, string.Join(", ", p.Values));
      }
    }

    /// <summary>
    /// Splits on dots: the last token is the number, the one before it the name, and everything
    /// earlier the namespace. For example "a.b.App.2" gives namespace "a.b", name "App" and number
    /// 2. A single token throws on indexing, and a non-numeric last token makes int.Parse throw.
    /// </summary>
    private static IApplicationReference ParseApplicationReference(string value)
    {
      var tokens = value.Split('.');
      var suppliedApplicationNamespace = string.Join(".", tokens.Take(tokens.Length - 2));
      var suppliedReference = new NameReference(tokens[tokens.Length - 2], int.Parse(tokens[tokens.Length - 1]));
      return new ApplicationReference(suppliedApplicationNamespace, suppliedReference);
    }

    /// <summary>
    /// Same layout as ParseApplicationReference, so "a.b.Act.1" gives namespace "a.b", name "Act"
    /// and number 1; the third ActionReference argument is passed as null.
    /// </summary>
    private static IActionReference ParseActionReference(string value)
    {
      var tokens = value.Split('.');
      var suppliedActionApplicationNamespace = string.Join(".", tokens.Take(tokens.Length - 2));
      var suppliedActionReference =
        new NameReference(tokens[tokens.Length - 2], int.Parse(tokens[tokens.Length - 1]));

      return new ActionReference(suppliedActionApplicationNamespace, suppliedActionReference, null);
    }

    /// <summary>
    /// Copies each parameter's values into a read-only list under the parameter's key; a repeated
    /// key overwrites the earlier entry.
    /// </summary>
    private static IntentDictionary CreateIntentDictionary(IntentMessage1 message)
    {
      var intentDictionary = new IntentDictionary();
      foreach (var item in message.Parameters)
      {
        intentDictionary[item.Key] = item.Values.Select(x => x).ToList().AsReadOnly();
      }
      return intentDictionary;
    }

    /// <summary>
    /// Throws on any failure, and Invoke1 turns that exception into an unsuccessful result.
    /// </summary>
    private async Task InvokeActionOrDie(InvocationContextMessage1 request, IApplicationReference user)
    {
      Log.InfoFormat("Handling Intent Invocation request: {0}::{1}()", request.Action.ApplicationFullName, request.Action.ActionFullName);

      var actionReference = ParseActionReference(request.Action.ActionFullName);
      var applicationReference = ParseApplicationReference(request.Action.ApplicationFullName);

      var intentDictionary = CreateIntentDictionary(request.Intent);

      // Get the target action instance

      var action = _metadataService.CurrentMetadataDictionary.GetAction(actionReference, user);
      // The input reference drives both serialization and the call, while the output reference is
      // only passed on to InvokeAction.
      var inputMessageReference = action.InputMessage;
      var outputMessageReference = action.OutputMessage;

      // Get the IntentMap action instance
      var intentActionMap = _metadataService.CurrentIntentsMap.MapAction(applicationReference, actionReference);

      // Same reader-plus-serializer pairing as TryBuildMessageFromIntent, but here an
      // OpusException is not caught locally and fails the whole invocation.
      var reader = new IntentFieldReader(intentActionMap, _metadataService, inputMessageReference, intentDictionary);

      var message = _intentSerializer.Serialize(inputMessageReference, reader);

      var timeout = GetInvocationTimeout(action);

      // Invoke1 counts completion without an exception as success.
      await _messagingFacade.InvokeAction(applicationReference, actionReference, inputMessageReference,
        outputMessageReference, message, user, timeout).ConfigureAwait(false);

      Log.Info("Received invocation response.");
    }

    /// <summary>
    /// Returns false, with binaryMessage set to null, only when building the reader or serializing
    /// throws OpusException. Any other exception passes up to Query1's per-action catch.
    /// </summary>
    private bool TryBuildMessageFromIntent(Contracts.IAction action, IMessageReference messageReference, IIntentDictionary intentDictionary, out byte[] binaryMessage)
    {
      try
      {
        Log.DebugFormat("Building message {0} from intent keys {{{1}}}", messageReference, FormatDictionary(intentDictionary));
        var intentFieldReader = new IntentFieldReader(action, _metadataService, messageReference, intentDictionary);
        binaryMessage = _intentSerializer.Serialize(messageReference, intentFieldReader);
        return true;
      }
      catch (OpusException e)
      {
        Log.WarnFormat("Failed to build message {0} from intent", e, messageReference);
      }

      binaryMessage = null;
      return false;
    }

    /// <summary>
    /// An attribute with TimeoutMs 5000 gives five seconds. Without one, the constructor's default
    /// applies, which is three minutes when the host is built through OpusService's two-argument
    /// constructor.
    /// </summary>
    private TimeSpan GetInvocationTimeout(BrariVan.Synapse.Model.Entities.IAction action)
    {
      // If several timeout attributes are present, only the first one counts.
      var timeout = action.Attributes.OfType<BrariVan.Synapse.Model.Attributes.IActionTimeoutAttribute>().FirstOrDefault();
      if (timeout != null)
        return TimeSpan.FromMilliseconds(timeout.TimeoutMs);

      return _defaultInvocationTimeout;
    }

    /// <summary>
    /// Throws OpusException when the context has no originator or the originator has no
    /// application; otherwise converts that application to a metadata reference.
    /// </summary>
    private IApplicationReference GetRequestingApplication(IInvocationContext context)
    {
      if (context.Originator == null || context.Originator.Application == null)
      {
        Log.Debug("Requesting application is unknown, so the request is rejected");
        throw new OpusException("Requesting application is unknown");
      }

      return MetadataModelMapper.ToMetadataModel(context.Originator.Application);
    }
  }
}
