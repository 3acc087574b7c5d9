/*
 * Loads configuration given a nullable timestamp of the same type as
 * ISynapseConfigurationDto.Timestamp.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess.SynapseConfigurationService
{
    public interface ISynapseConfigurationServiceClient
    {
        Task<ISynapseConfigurationDto> LoadSynapseConfiguration(DateTimeOffset? timestamp);
    }
}
