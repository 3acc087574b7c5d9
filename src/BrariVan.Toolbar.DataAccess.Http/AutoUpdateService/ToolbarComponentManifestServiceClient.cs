/*
 * Fetches a manifest over HTTP for the current toolbar location and a given version, then
 * deserializes it into ToolbarComponentManifestDto. The HTTP client is built once, on first use,
 * and reused afterwards.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.Serialization;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.DataAccess.Http.AutoUpdateService
{
  internal sealed class ToolbarComponentManifestServiceClient : IToolbarComponentManifestServiceClient
  {
    private readonly IToolbarContext _toolbarContext;
    private readonly Lazy<IHttpClientFacade> _httpClientFacade;
    private readonly IJsonSerializer _jsonSerializer;
    private static readonly ILog Log = LogManager.GetLogger<ToolbarComponentManifestServiceClient>();

    public ToolbarComponentManifestServiceClient(IHttpClientFactory httpClientFactory,
                                                 IToolbarContext toolbarContext,
                                                 IJsonSerializer jsonSerializer)
    {
      _toolbarContext = toolbarContext;
      _jsonSerializer = jsonSerializer;
      // Lazy delays client creation until the first LoadManifest call. The client is set up with
      // keep-alive off, a 20-second timeout and retries.
      _httpClientFacade =
        new Lazy<IHttpClientFacade>(() => httpClientFactory.Create(RequestOption.DisableKeepAlive, RequestOption.TimeoutIs20Sec, RequestOption.EnableRetry));
    }

    public async Task<IToolbarComponentManifestDto> LoadManifest(string version, CancellationToken cancellationToken = default)
    {
      Log.InfoFormat("Loading manifest of version {0}", version);

      var packageLocation = _toolbarContext.Location.ToolbarPackageLocationName;

      // The location and version are inserted as given. For example, location "eu" and version
      // "1.2" give "/tbws/api/download/tbng_manifest/eu/1.2.zip/manifest.json".
      var path = new Uri("/tbws/api/download/tbng_manifest/" + packageLocation + "/" + version + ".zip/manifest.json", UriKind.Relative);

      // ConfigureAwait(false) lets the rest of the method run without returning to the caller's
      // synchronization context.
      var jsonManifestString = await _httpClientFacade
                                     .Value
                                     .GetStringAsync(path, cancellationToken)
                                     .ConfigureAwait(false);

      // Deserializing into the concrete type runs its setters, which parse the version and copy
      // the maps. Request and parse errors propagate to the caller.
      var manifestDto = _jsonSerializer.Deserialize<ToolbarComponentManifestDto>(jsonManifestString);

      return manifestDto;
    }
  }
}
