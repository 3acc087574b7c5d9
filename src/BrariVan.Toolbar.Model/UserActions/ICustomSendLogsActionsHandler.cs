/*
 * Contract that lists the custom send-logs action names it handles. For a given user action, it
 * asynchronously produces the log requests that fulfil it.
 */
using BrariVan.Toolbar.DataAccess.UserActionsService;
using BrariVan.Toolbar.Foundation.Model.LogShipping;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Model.UserActions
{
	public interface ICustomSendLogsActionsHandler
	{
		List<string> CustomSendLogsActions { get; }
		Task< IEnumerable< LogRequest > > HandleCustomLogsRequest( IUserActionDto userActionDto );
	}
}
