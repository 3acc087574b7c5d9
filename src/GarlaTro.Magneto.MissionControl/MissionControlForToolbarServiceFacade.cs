/*
 * Groups the services the toolbar needs behind one object. The controller, the multi-process host
 * callback and the action host are stored as given and exposed through read-only properties.
 */
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl
{
    internal sealed class MissionControlForToolbarServiceFacade: IMissionControlForToolbarServiceFacade
    {
        private readonly IMissionControlController _missionControl;
        private readonly IMultiProcessHostCallback _multiProcessHostCallback;

        public MissionControlForToolbarServiceFacade(IMissionControlController missionControl, IMultiProcessHostCallback multiProcessHostCallback, IMissionControlForAmbassador1ActionHost synapseActionHost)
        {
            _missionControl = missionControl;
            _multiProcessHostCallback = multiProcessHostCallback;
            SynapseActionHost = synapseActionHost;
        }

        /// <summary>
        /// MissionControl and ShutDownService return the same controller instance under two
        /// different interface types.
        /// </summary>
        public IMissionControl MissionControl
        {
            get { return _missionControl; }
        }

        public IMissionControlShutDownService ShutDownService
        {
            get { return _missionControl; }
        }

        public IMultiProcessHostCallback MultiProcessHost
        {
            get { return _multiProcessHostCallback; }
        }

        public IMissionControlForAmbassador1ActionHost SynapseActionHost { get; }
    }
}
