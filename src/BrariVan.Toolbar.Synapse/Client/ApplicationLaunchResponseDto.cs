/*
 * Immutable result of a launch. It holds the instance id, whether a new instance was started, and
 * the environment variables reported with it.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Synapse.Client
{
    public sealed class ApplicationLaunchResponseDto
    {
        public ApplicationLaunchResponseDto(string applicationInstanceId,
            bool isNewInstanceLaunched,
            IDictionary<string, string> environmentVariables = null)
        {
            ApplicationInstanceId = applicationInstanceId;
            IsNewInstanceLaunched = isNewInstanceLaunched;
            // Building a new Dictionary copies the entries, so later changes to the caller's
            // dictionary do not reach this object. Null becomes an empty dictionary, so the
            // property is never null.
            EnvironmentVariables = environmentVariables == null 
                ? new Dictionary<string, string>()
                : new Dictionary<string, string>(environmentVariables);
        }
        public string ApplicationInstanceId { get; }
        public bool IsNewInstanceLaunched { get; }
        
        public IDictionary<string, string> EnvironmentVariables { get; }

        public override string ToString()
        {
            // Environment variables are not included, which keeps the log line short.
            return $"{nameof(ApplicationInstanceId)}: {ApplicationInstanceId}, {nameof(IsNewInstanceLaunched)}: {IsNewInstanceLaunched}";
        }
    }
}
