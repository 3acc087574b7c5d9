/*
 * Serves What's New items to the UI by turning UI area ids into app keys through the windows
 * layout controller. It loads entries for those keys from the repository and converts each entry
 * into a DTO, looking up the app's display name in the apps cache. Init subscribes to the
 * toolbar's Authenticated event and preloads entries for every running app. Each later
 * authentication clears the repository cache and preloads again. Dispose removes that
 * subscription, so Init and Dispose are meant to be called in pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.WhatsNew;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using GarlaTro.Magneto.RemoteTabs.Contracts;
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.WhatsNew
{
  [ManualRegistration]
  internal class WhatsNewController : IWhatsNewController, IDisposable
  {
    private readonly IHelpServiceAdapter _helpServiceAdapter;
    private readonly IWindowsLayoutController _windowsLayoutController;

    private readonly IWhatsNewRepository _whatsNewRepository;
    private readonly IToolbarContext _toolbarContext;

    private readonly IAppsCache _appsCache;

    private static readonly global::Common.Logging.ILog Log = global::Common.Logging.LogManager.GetLogger<WhatsNewController>();

    public WhatsNewController(IHelpServiceAdapter helpServiceAdapter,
      IWindowsLayoutController windowsLayoutController,
      IWhatsNewRepository whatsNewRepository,
      IToolbarContext toolbarContext,
      IAppsCache appsCache)
    {
      _helpServiceAdapter = helpServiceAdapter;
      _windowsLayoutController = windowsLayoutController;
      _whatsNewRepository = whatsNewRepository;
      _toolbarContext = toolbarContext;
      _appsCache = appsCache;
    }

    /// <summary>
    /// Each call adds another handler, so calling Init twice would make every authentication reset
    /// and preload twice.
    /// </summary>
    public void Init()
    {
      _toolbarContext.Authenticated += OnAuthenticated;

      PreloadData();
    }

    public async Task<IEnumerable<WhatsNewDto>> GetWhatsNew(UiKey[] areaIds)
    {
      // The repository adds the platform keys to these app keys, so the result also holds
      // platform-wide entries, not only those of the requested areas.
      var appKeys = _windowsLayoutController.GetAppKeysByAreasIds(areaIds.Select(id => id.ToString()));
      var items = await _whatsNewRepository.GetWhatsNew(appKeys);
      // ToArray runs the conversion once here, so app-name lookups and their warnings do not
      // repeat each time the result is enumerated.
      return items.Select(ConvertEntry).ToArray();
    }

    public async Task<bool> MarkAsRead(Guid[] ids)
    {
      // An empty id array returns true at once, without any repository or service call.
      if (ids.Length == 0)
      {
        return true;
      }
      return await _whatsNewRepository.MarkAsRead(ids);
    }

    public async Task OpenArticle(string articleKey)
    {
      await _helpServiceAdapter.OpenArticle(articleKey);
    }

    private WhatsNewDto ConvertEntry(IWhatsNewEntry entry)
    {
      return new WhatsNewDto
      {
        Id = entry.Id,
        AppKey = entry.AppKey,
        AppName = GetAppName(entry.AppKey),
        Header = entry.Header,
        Image = entry.Image,
        Content = ConvertContent(entry.Content),
        Link = entry.Link,
        HasRead = entry.HasRead,
        Channel = ConvertChannel(entry.Channel),
        CreatedAt = entry.CreatedAt
      };
    }

    /// <summary>
    /// A null app key and the key "Pandora" are both shown as "Autobahn". Any other key is looked
    /// up in the apps cache, and a missing app or name gives "Unknown App" plus a warning.
    /// </summary>
    private string GetAppName(string appKey)
    {
      if (appKey == null || appKey == "Pandora")
      {
        return "Autobahn";
      }
      var app = _appsCache.GetAppOrNull(appKey);
      var appName = ((ILaunchable)app)?.Name;
      if (appName == null)
      {
        Log.Warn($"AppName not found  in AppsCache for app '{appKey}'");
        return "Unknown App";
      }
      return appName;
    }

    private WhatsNewChannel ConvertChannel(WhatsNewChannelType channel)
    {
      switch (channel)
      {
          case WhatsNewChannelType.Desktop:
          {
            return WhatsNewChannel.Desktop;
          }
          case WhatsNewChannelType.Web:
          {
            return WhatsNewChannel.Web;
          }
          case WhatsNewChannelType.MobileIphone:
          {
            return WhatsNewChannel.MobileIphone;
          }
          case WhatsNewChannelType.MobileAndroid:
          {
            return WhatsNewChannel.MobileAndroid;
          }
        // Unknown channel values show as Desktop rather than failing the conversion.
        default:
        {
          return WhatsNewChannel.Desktop;
        }
      }
    }

    private WhatsNewContentDto ConvertContent(IWhatsNewContent content)
    {
      // A null content stays null, and null Blocks give a DTO whose Blocks is null rather than an
      // empty array.
      if (content == null) return null;
      return new WhatsNewContentDto
      {
        Blocks = content.Blocks?.Select(b => new WhatsNewContentBlockDto
        {
          Text = b.Text
        }).ToArray()
      };
    }

    /// <summary>
    /// Cached entries and read flags were loaded under the previous session, so the cache is
    /// dropped before the new preload starts.
    /// </summary>
    private void OnAuthenticated(ISession session)
    {
      _whatsNewRepository.ResetCache();
      PreloadData();
    }

    private void PreloadData()
    {
      // Only apps that are running now are preloaded, and the repository adds the platform keys.
      // The call returns without waiting for the data.
      var appKeys = _windowsLayoutController.GetAllRunningAppKeys();
      Log.Info($"Preload What's New data for apps: {string.Join(", ", appKeys)}");
      _whatsNewRepository.PrerequestData(appKeys);
    }

    public void Dispose()
    {
      // Loads already started in the repository keep running, and only future authentications stop
      // reaching this controller.
      _toolbarContext.Authenticated -= OnAuthenticated;
    }

    public async Task<string> LoadImage(Guid id)
    {
      return await _whatsNewRepository.GetImageBase64(id);
    }
  }
}
