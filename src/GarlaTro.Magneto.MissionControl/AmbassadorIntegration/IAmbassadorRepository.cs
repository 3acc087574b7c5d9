/*
 * Looks up ambassador proxies by instance id or by application id, lists all of them, and gets or
 * creates one from an instance descriptor, from an application id, or for the multi-process host.
 */
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl.AmbassadorIntegration
{
    internal interface IAmbassadorRepository
    {
        /// <summary>
        /// The lookup uses the try pattern: the boolean result tells whether the out proxy was
        /// found.
        /// </summary>
        bool TryGetAmbassador(string applicationInstanceId, out IAmbassadorControllerProxy ambassador);
        bool TryGetAmbassadorByApplicationId(string applicationId, out IAmbassadorControllerProxy ambassador);
        IAmbassadorControllerProxy[] GetAmbassadors();
        IAmbassadorControllerProxy GetOrCreateAmbassador(DesktopShellApplicationInstanceDto descriptor);
        IAmbassadorControllerProxy GetOrCreateMultiProcHostAmbassador();
        IAmbassadorControllerProxy GetOrCreateAmbassador(string applicationId);
    }
}
