/*
 * Supplies the WCF binding and the service address, which can be scoped to a user id.
 */
using System.ServiceModel.Channels;

namespace BrariVan.Magneto.Automation.Contracts.Interaction
{
	public interface IMagnetoAutomationIpcDescriptor
	{
		string GetAutomationServiceAddress(string userId = null);
		Binding Binding { get; }
	}
}
