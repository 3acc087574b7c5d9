/*
 * Contract to schedule web SSO restoration for a user against an absolute session expiry, or
 * cancel it.
 */
using System;

namespace BrariVan.Toolbar.Model.SessionExpiry
{
	public interface IRestoreWebSsoScheduler
	{
		void ScheduleWebSsoRestoration( string userLogin, DateTimeOffset sessionExpiration );
		void CancelScheduledWebSsoRestoration();
	}
}
