/*
 * Contract to schedule a background relogin for a named user after a delay, or cancel it.
 */
using System;

namespace BrariVan.Toolbar.Model.SessionExpiry
{
	public interface IReloginInBackgroundScheduler
	{
		void ScheduleRelogin( string userName, TimeSpan remainingTime );
		void CancelScheduledRelogin();
	}
}
