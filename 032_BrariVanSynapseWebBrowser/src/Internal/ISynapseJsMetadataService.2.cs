using System.Collections.Generic;
using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    /// <summary>
    /// Looks up services, messages and enumerations in the current metadata.
    /// </summary>
    internal interface ISynapseJsMetadataService
    {
        string CurrentMetadataXml { get; }
        IEnumerable<SynapseJsServiceMetadata> GetImportedServices(IApplicationReference applicationReference);
        SynapseJsServiceMetadata GetService(IApplicationInstanceReference hostReference, IActionReference actionReference);
        IEnumeration GetEnumeration(IEnumerationReference enumerationReference);
        IMessage GetMessage(IMessageReference messageReference);
    }
}
