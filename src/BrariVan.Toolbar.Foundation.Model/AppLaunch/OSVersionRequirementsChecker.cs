/*
 * Filters system requirements down to those the current OS version fails, where failing means the
 * running version is listed in a blacklist prerequisite.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
	using System.Collections.Generic;
	using System.Linq;

	using BrariVan.Toolbar.DataAccess.MyAppsService;
	using BrariVan.Toolbar.Foundation.Model.SystemInformation;

	internal class OSVersionRequirementsChecker : ISystemRequirementsChecker
	{
		private readonly IOSVersionService _osVersionService;

		public OSVersionRequirementsChecker(IOSVersionService osVersionService)
		{
			if (osVersionService == null) throw new System.ArgumentNullException("osVersionService");
			_osVersionService = osVersionService;
		}

		public IEnumerable<ISystemRequirementDto> GetUnsatisfiedRequirements(IEnumerable<ISystemRequirementDto> requirements)
		{
			var runningOnOSVersion = _osVersionService.Description.Version;

			// A requirement is unsatisfied when any of its prerequisites is a blacklist containing
			// the running version; prerequisites of other kinds never make it unsatisfied, and the
			// filter is evaluated lazily each time the result is enumerated.
			return requirements.Where(r => r.Prerequisites.Any(p =>
			{
				var blackList = p as IBlacklistedOSVersionsPrerequisiteDto;
				return blackList != null && ContainsOSVersion(blackList.Versions, runningOnOSVersion);
			}));
		}

		private static bool ContainsOSVersion(IEnumerable<Foundation.OSVersion> osVersions, Foundation.OSVersion runningOnOSVersion)
		{
			// A blacklist with no version list excludes nothing.
			if (osVersions == null)
			{
				return false;
			}

			return osVersions.Contains(runningOnOSVersion);
		}
	}
}
