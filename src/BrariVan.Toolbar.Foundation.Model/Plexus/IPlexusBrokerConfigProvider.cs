/*
 * Supplies broker configuration: a metadata directory, a working directory, environment variables
 * keyed by name, and an endpoint string.
 */
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Model.Plexus;

public interface IPlexusBrokerConfigProvider
{
    string SynapseMetadataDirectory { get; }
    string BrokerWorkingDir { get; }
    IDictionary<string, string> EnvironmentVariablesForPlexusBroker { get; }
    string SynapseEndpoint { get; }
}
