/*
 * Disposable lookup service over loaded metadata. It exposes the combined metadata XML, the
 * services an application imports, the service metadata for one hosted action, and enumeration and
 * message definitions looked up by reference.
 */
using System;
using System.Collections.Generic;

using BrariVan.Synapse.Model.Entities;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.WebBrowser.Internal
{
	public interface ISynapseJsMetadataService : IDisposable
	{
		string CurrentMetadataXml { get; }

		IEnumerable<SynapseJsServiceMetadata> GetImportedServices(IApplicationReference applicationReference);

		SynapseJsServiceMetadata GetService(IApplicationInstanceReference hostReference, IActionReference actionReference);

		IEnumeration GetEnumeration(IEnumerationReference enumerationReference);

		IMessage GetMessage(IMessageReference messageReference);
	}
}
