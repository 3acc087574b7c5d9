/*
 * Accepts failed-login events and discards them. The returned task is already complete, so
 * awaiting callers continue at once, and nothing is sent or logged.
 */
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.DataAccess.Analytic.MISService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Lite.DataAccess.Services.MISService
{
	public class NoOpMISPublicServiceClient : IMISPublicServiceClient
	{
		public Task RegisterFailedLoginEvent(LoginType loginType, LoginResult loginResult, string userName)
		{
			return TaskHelper.CompletedTask;
		}
	}
}
