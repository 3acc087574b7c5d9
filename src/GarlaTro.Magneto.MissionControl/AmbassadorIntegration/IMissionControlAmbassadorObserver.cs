/*
 * Receives a save-and-close request for one application instance, asynchronously.
 */
using System.Threading.Tasks;

namespace GarlaTro.Magneto.MissionControl.AmbassadorIntegration
{
	internal interface IMissionControlAmbassadorObserver
	{
		Task OnSaveAndClose(string applicationInstanceId);
	}
}
