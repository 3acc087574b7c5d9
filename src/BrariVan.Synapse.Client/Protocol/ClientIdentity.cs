/*
 * Immutable pair that identifies the connecting client: an application reference and an optional
 * instance id. Authentication sends both to the server and turns a null id into an empty string.
 */
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client.Protocol
{
  public sealed class ClientIdentity
  {
    public ClientIdentity(ApplicationReference applicationReference, [CanBeNull] string applicationInstanceId)
    {
      ApplicationReference = applicationReference;
      ApplicationInstanceId = applicationInstanceId;
    }

    public ApplicationReference ApplicationReference { get; }
    [CanBeNull] public string ApplicationInstanceId { get; }

    public override string ToString()
    {
      return $"{nameof(ApplicationReference)}: {ApplicationReference}, {nameof(ApplicationInstanceId)}: {ApplicationInstanceId}";
    }
  }
}
