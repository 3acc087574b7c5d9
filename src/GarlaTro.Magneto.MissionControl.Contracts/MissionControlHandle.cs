/*
 * Groups a prerequisite repository controller and a toolbar service facade into one object so both
 * travel together; references are stored as given, with no null checks, and exposed read-only.
 */
using GarlaTro.Contracts;

namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public class MissionControlHandle
    {
        private readonly IPrerequisiteRepositoryController _repoController;
        private readonly IMissionControlForToolbarServiceFacade _missionControlForToolbarServiceFacade;

        public MissionControlHandle(IPrerequisiteRepositoryController repoController, IMissionControlForToolbarServiceFacade missionControlForToolbarServiceFacade)
        {
            _repoController = repoController;
            _missionControlForToolbarServiceFacade = missionControlForToolbarServiceFacade;
        }

        public IPrerequisiteRepositoryController RepoController => _repoController;

        public IMissionControlForToolbarServiceFacade MissionControlForToolbarServiceFacade => _missionControlForToolbarServiceFacade;
    }
}
