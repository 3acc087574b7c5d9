/*
 * Stands in for the auto-update service client without contacting anything. Each method completes
 * at once with a null result, so callers get no package or update info.
 */
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using System.Net;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Lite.DataAccess.Services.AutoUpdateServiceClient
{
	public class NoOpAutoUpdateServiceClient : IAutoUpdateServiceClient
	{
		private static readonly ILog Log = LogManager.GetLogger<NoOpAutoUpdateServiceClient>();

		public Task<IToolbarAutoUpdateDetailsDto> GetCurrentToolbarPackage(IWebProxy proxy)
		{
			// Only this method logs a warning. nameof yields the plain text
			// "AutoUpdateServiceClient" for the message.
			Log.Warn($"{nameof(AutoUpdateServiceClient)} should not be used in NG Lite");
			return Task.FromResult<IToolbarAutoUpdateDetailsDto>(null);
		}

		public Task<IAutoUpdateResult> TryGetToolbarUpdateInfo(ILocation location, bool saveToLocalStorage, string lastLoginName, string specificVersion = null)
		{
			return Task.FromResult<IAutoUpdateResult>(null);
		}

		public Task<IToolbarAutoUpdateDetailsDto> TryLoadingToolbarUpdateInfoFromLocalStorage()
		{
			return Task.FromResult<IToolbarAutoUpdateDetailsDto>(null);
		}
	}
}
