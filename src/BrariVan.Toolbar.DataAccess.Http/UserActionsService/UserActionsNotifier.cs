/*
 * Fetches pending user actions from the server and passes them to a single registered handler, and
 * reports action outcomes back. The handler must be set once before HasPendingActions is called;
 * the server client is resolved lazily.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.UserActionsService;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.Http.UserActionsService
{
	internal class UserActionsNotifier : DataAccess.UserActionsService.IUserActionsNotifier, IPendingActionsListener
	{
		public UserActionsNotifier( Lazy<IUserActionsServiceClient> userActionsService )
		{
			_userActionsService = userActionsService;
		}

		/// <summary>
		/// Write-only and set-once: a second assignment or a null value throws.
		/// </summary>
		public Func<IUserActionsDto, Task> OnUserActions
		{
			set
			{
				if ( _onUserActions != null )
					throw new InvalidOperationException( "Trying to overwrite existing handler" );
				if ( value == null )
					throw new ArgumentNullException();
				_onUserActions = value;
			}
		}

		public async Task HasPendingActions()
		{
			Log.InfoFormat( "Ask server for user actions" );
			// The server is queried before the handler check, so a missing handler is detected
			// only after the request.
			var userActions = await _userActionsService.Value.GetUserActions();

			if ( _onUserActions == null ) 
				throw new InvalidOperationException( "No handler specified" );

			Log.InfoFormat( "Notify about {0} user action(s): {1}", userActions.UserActions.Length, string.Join( ", ", userActions.UserActions.Select( x => x.Id ) ) );

			await _onUserActions( userActions );
		}

		public async Task UpdateUserActionsStatus( long[] actionIds, UserActionStatus actionStatus, string comment )
		{
			Log.InfoFormat( "Update user action(s) {0} to {1}({2})", string.Join( ", ", actionIds ), actionStatus, comment );
			// One request per id, all started together; an empty array completes at once, and
			// WhenAll faults if any update fails.
			var tasks = actionIds.Select( actionId => _userActionsService.Value.UpdateUserActionStatus( actionId, actionStatus, comment ) );
			await Task.WhenAll( tasks );
		}

		private readonly Lazy<IUserActionsServiceClient> _userActionsService;
		private Func<IUserActionsDto, Task> _onUserActions;

		private static readonly ILog Log = LogManager.GetLogger<UserActionsNotifier>();
	}
}
