/*
 * Holds the current metadata dictionary, starting from an empty set, and replaces it whenever the
 * provider passed to the constructor pushes a new set. Each set is validated, wrapped in a new
 * dictionary and published to subscribers, all while the disposable lock is held. A set with
 * validation errors throws inside Update before anything is replaced, so the previous dictionary
 * stays current. The constructor's handler logs that exception.
 */
namespace BrariVan.Synapse.Messaging.Server.Model
{
  using System;
  using System.Linq;
  using System.Reactive.Linq;
  using System.Reactive.Subjects;

  using BrariVan.Synapse.Environment.Metadata;
  using BrariVan.Synapse.Model.Aggregation;
  using BrariVan.Synapse.Model.Validation;

  using global::Common.Logging;
  using Exception;

  using Utility;

  internal class MetadataModel : DisposableObject, IMetadataModel
  {
    /// <summary>
    /// Applies every set the provider pushes. A set that fails validation is logged and skipped,
    /// so the provider's later sets are still applied.
    /// </summary>
    public MetadataModel(IMetadataSetProvider metadataSetProvider)
    {
      Anchors.Add(metadataSetProvider.Subscribe(metadataSet =>
      {
        try
        {
          Update(metadataSet);
        }
        catch (ServerModelException exception)
        {
          // The individual issues were already logged by Validate, so only the summary message is
          // logged here. Other exception types are not caught.
          Logger.Error(exception.Message);
        }
      }));
    }

    public IMetadataDictionary Metadata
    {
      get
      {
        // This takes the same lock that Update holds, so a read waits for an update in progress to
        // finish.
        using (AccureDisposableLock())
          return _dictionary;
      }
    }

    public IDisposable Subscribe(IObserver<IMetadataDictionary> observer)
    {
      using (AccureDisposableLock())
        return _subject.Subscribe(observer);
    }

    private static readonly ILog Logger = LogManager.GetLogger<MetadataModel>();

    private const int ReplayBufferSize = 1;

    /// <summary>
    /// With a buffer of one, a new subscriber gets only the most recently applied dictionary.
    /// Before the first successful Update nothing is replayed, even though Metadata already returns
    /// the empty dictionary.
    /// </summary>
    private readonly ReplaySubject<IMetadataDictionary> _subject = new ReplaySubject<IMetadataDictionary>(ReplayBufferSize);

    private IMetadataDictionary _dictionary = CreateEmptyMetadataDictionary();

    private static IMetadataDictionary CreateEmptyMetadataDictionary()
    {
      return new MetadataDictionary(
        new MetadataSet("Empty Metadata Set",
                        new ServiceMap(Enumerable.Empty<IServiceMapEntry>()),
                        new MetadataRepository(Enumerable.Empty<INamespace>())));
    }

    private static void Validate(IMetadataSet metadataSet)
    {
      IValidation validation = new Validation();
      // All issues are collected before any are logged or counted.
      var issues = validation.Validate(metadataSet).ToEnumerable().ToArray();
      Array.ForEach(issues.Where(x => x.Severity == Severity.Warning).ToArray(), x => Logger.Warn(x));

      var errors = issues.Where(x => x.Severity == Severity.Error).ToArray();
      Array.ForEach(errors, x => Logger.Error(x));
      // For example, a set with two warnings and one error logs three entries, then throws with
      // "found 1 errors".
      if (errors.Length != 0)
        throw new ServerModelException(string.Format("Metadata validation found {0} errors. See log for details.", errors.Length));
    }

    private void Update(IMetadataSet metadataSet)
    {
      using (AccureDisposableLock())
      {
        Logger.InfoFormat("Received new metadata set, version: {0}", metadataSet.Version);
        // Validation runs before the assignment, so a throw leaves _dictionary unchanged and
        // notifies no subscriber.
        Validate(metadataSet);
        _dictionary = new MetadataDictionary(metadataSet);
        Logger.Info("New metadata has been validated and applied.");
        // Observers run while the lock is held, so notifications arrive in the same order as the
        // updates.
        _subject.OnNext(_dictionary);
      }
    }
  }
}
