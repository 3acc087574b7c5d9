/*
 * A set of named configuration files with an optional timestamp.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.SynapseConfigurationService
{
    public interface ISynapseConfigurationDto
    {
        ISynapseConfigurationFileDto[] Files { get; }
        DateTimeOffset? Timestamp { get; }
    }
}
