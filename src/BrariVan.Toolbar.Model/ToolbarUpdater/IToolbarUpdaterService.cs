/*
 * Runs an asynchronous auto-update from the given update details and last toolbar settings,
 * reporting progress along the way. It returns a result stating whether a restart is needed, the
 * target version and disk-space details.
 */
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.UserSettings;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Model.ToolbarUpdater
{
	public interface IToolbarUpdaterService
	{
		Task< IUpdateResult > AutoUpdateAsync( IProgress< IProgressStatus > progress,
			IToolbarAutoUpdateDetailsDto autoUpdateDetails,
			ToolbarSettings lastToolbarSettings);
	}

	public interface IUpdateResult
	{
		bool RestartRequired { get; }
		string TargetVersion { get; }
		/// <summary>
		/// Unlike the two read-only members, the disk-space fields are settable, so holders of the
		/// interface can record the drive, its free space and the required minimum in gigabytes.
		/// </summary>
		bool InsufficientDiskSpace { get; set; }
		long DriveDiskSpaceInGB { get; set; }
		long MinDiskSpaceRequiredInGB { get; set; }
		string Drive { get; set; }
	}
}
