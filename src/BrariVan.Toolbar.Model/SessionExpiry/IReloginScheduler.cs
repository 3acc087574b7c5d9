/*
 * Contract to schedule a relogin after a remaining-time delay, or to cancel it.
 */
using System;

namespace BrariVan.Toolbar.Model.SessionExpiry
{
	public interface IReloginScheduler
	{
		void ScheduleRelogin(TimeSpan remainingTime);
		void CancelScheduledRelogin();
	}
}
