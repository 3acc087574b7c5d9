/*
 * Asks whether an application, found by its key, is running. An optional instance id narrows the
 * question to one instance and is null when omitted.
 */
namespace BrariVan.Toolbar.Synapse.Client
{
    public sealed class IsApplicationRunningRequestDto
    {
        public IsApplicationRunningRequestDto(string applicationKey, string applicationInstanceId = null)
        {
            ApplicationKey = applicationKey;
            ApplicationInstanceId = applicationInstanceId;
        }
        public string ApplicationKey { get; }
        public string ApplicationInstanceId { get; }

        public override string ToString()
        {
            return $"ApplicationKey: {ApplicationKey}, ApplicationInstanceId: {ApplicationInstanceId}";
        }
    }
}
