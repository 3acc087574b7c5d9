/*
 * Metadata registry over Plexus Interop. It lists applications and the services and methods each
 * one consumes, resolves proto type info by id, and exposes a shared IMessageEncoder.
 */
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes.ProtoTypeInfo;
using Plexus.Interop.Metamodel;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient
{
	public interface IPlexusRegistry
	{
		IMessageEncoder Encoder { get; }

		IEnumerable<string> GetApplications();
		IEnumerable<string> GetConsumedServices(string app);
		IEnumerable<IMethod> GetConsumedMethods(string app, string service);
		IMethod GetConsumedMethod(string app, string service, string methodName);
		IApplication GetApplication(string applicationId);
		IProtoTypeInfo GetTypeInfo(string typeId);
	}
}
