/*
 * Serves as both the user-actions notifier and the pending-actions listener while doing nothing.
 * Every method returns a completed task, and nothing is logged.
 */
using BrariVan.Toolbar.DataAccess.Http.UserActionsService;
using BrariVan.Toolbar.DataAccess.UserActionsService;
using BrariVan.Toolbar.Foundation;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Lite.DataAccess.Services.UserActionsService
{
	public class NoOpUserActionsNotifier : IUserActionsNotifier, IPendingActionsListener
	{
		public Task HasPendingActions()
		{
			return TaskHelper.CompletedTask;
		}

		/// <summary>
		/// The setter discards the handler, so no user actions are ever delivered to it. There is
		/// no getter to read it back.
		/// </summary>
		public Func<IUserActionsDto, Task> OnUserActions { set { } }

		public Task UpdateUserActionStatus(long actionId, UserActionStatus actionStatus, string comment = null)
		{
			return TaskHelper.CompletedTask;
		}

		public Task UpdateUserActionsStatus(long[] actionIds, UserActionStatus status, string message)
		{
			return TaskHelper.CompletedTask;
		}
	}
}
