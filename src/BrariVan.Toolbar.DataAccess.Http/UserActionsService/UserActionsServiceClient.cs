/*
 * Reads pending user actions as XML and posts status changes for single actions to the app market
 * endpoints, using one lazily created HTTP client with keep-alive, a 10-second timeout and no
 * retry.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.Http.Serialization;
using BrariVan.Toolbar.DataAccess.UserActionsService;

namespace BrariVan.Toolbar.DataAccess.Http.UserActionsService
{
    internal class UserActionsServiceClient : IUserActionsServiceClient
    {
        private readonly Lazy< IHttpClientFacade> _httpClient;
        private readonly IUserActionsXmlDeserializer _userActionsDeserializer;

        public UserActionsServiceClient( IHttpClientFactory httpClientFactory, IUserActionsXmlDeserializer userActionsDeserializer)
	    {
            _httpClient = new Lazy<IHttpClientFacade>(
				() => httpClientFactory.Create( RequestOption.EnableKeepAlive, RequestOption.TimeoutIs10Sec, RequestOption.DisableRetry, true ) );
		    _userActionsDeserializer = userActionsDeserializer;
	    }

	    public async Task<IUserActionsDto> GetUserActions()
	    {
			Log.InfoFormat( "Getting user actions" );
			var uri = new Uri( "appmarket/tbws/current/actions", UriKind.Relative );
			// The XML string is handed to the injected deserializer unchanged.
			var xml = await _httpClient.Value.GetStringAsync( uri ).ConfigureAwait(false);
			return _userActionsDeserializer.Deserialize( xml );
        }

	    /// <summary>
	    /// For id 42 with PartiallyFailed the path becomes
	    /// appmarket/tbws/current/actions/42/PARTIALLY_FAILED, and the comment is sent as the POST
	    /// body.
	    /// </summary>
	    public Task UpdateUserActionStatus( long actionId, UserActionStatus actionStatus, string comment = null )
	    {
			Log.InfoFormat( "Updating user action {0} with {1}", actionId, actionStatus );
			var actionPath = ConvertToServerString( actionStatus );
			var uri = new Uri( string.Format( "appmarket/tbws/current/actions/{0}/{1}", actionId, actionPath ), UriKind.Relative );
			return _httpClient.Value.PostAsync( uri, comment );
	    }

	    /// <summary>
	    /// Statuses without a server word throw before any request is made.
	    /// </summary>
	    private static string ConvertToServerString( UserActionStatus actionStatus )
	    {
		    switch( actionStatus )
		    {
			    case UserActionStatus.Success:
				    return "COMPLETED";
			    case UserActionStatus.Fail:
				    return "FAILED";
			    case UserActionStatus.PartiallyFailed:
				    return "PARTIALLY_FAILED";
			    default:
				    throw new ArgumentOutOfRangeException("actionStatus");
		    }
	    }

        private static readonly ILog Log = LogManager.GetLogger<UserActionsServiceClient>();
    }
}
