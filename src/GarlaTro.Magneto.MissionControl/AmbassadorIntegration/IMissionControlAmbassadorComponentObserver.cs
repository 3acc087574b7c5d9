/*
 * Receives component events from an ambassador, each tagged with the application instance id:
 * opening a component, opening a window component with a boolean result, and closing a component
 * by its key.
 */
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.MissionControl.AmbassadorIntegration
{
	internal interface IMissionControlAmbassadorComponentObserver
	{
		Task OnOpenComponentAsync(string applicationInstanceId, IAmbassadorComponentDescriptor descriptor);
		Task<bool> OnOpenWindowComponentAsync(string applicationInstanceId, IAmbassadorWindowComponentDescriptor descriptor);
		Task OnCloseComponentAsync(string applicationInstanceId, UiKey componentKey);
	}
}
