/*
 * Turns configuration XML into an ISynapseConfigurationDto, with an optional timestamp that
 * callers may leave null.
 */
using System;
using BrariVan.Toolbar.DataAccess.SynapseConfigurationService;

namespace BrariVan.Toolbar.DataAccess.Http.SynapseConfigurationService
{
    internal interface ISynapseConfigurationXmlDeserializer
    {
        ISynapseConfigurationDto Deserialize(string xml, DateTimeOffset? timestamp);
    }
}
