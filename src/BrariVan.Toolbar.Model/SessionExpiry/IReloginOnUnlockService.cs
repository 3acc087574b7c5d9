/*
 * Contract that arranges a relogin for the given user once the session is unlocked.
 */
namespace BrariVan.Toolbar.Model.SessionExpiry
{
	public interface IReloginOnUnlockService
	{
		void ScheduleReloginOnSessionUnlocked( string userName );
	}
}
