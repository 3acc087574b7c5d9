/*
 * Supplies connection details for the multi-machine Synapse client. The base server is chosen once
 * from the current environment's locations: the first whose name ends with "UK", otherwise the
 * toolbar's own location. Post and poll paths are fixed, and a broker id is kept. When the base
 * differs from the toolbar's location, TryReauthenticate copies the local "websso-session" cookie
 * to the other server's post URI in the cookie cache, at most once per 20 minutes. RenewBrokerId
 * keeps the constructor's id on its first call and generates a new one on each later call.
 */
using BrariVan.Toolbar.Foundation.ToolbarContext;
namespace BrariVan.Toolbar.Foundation.Model.Synapse.MultiMachine
{
    using System;
    using System.Linq;
    using System.Net;

    using DataAccess;
    using Foundation.Configuration;
    using Foundation.Configuration.Locations;
    using Foundation.Synapse;
    using Foundation.ToolbarContext;
    using global::Common.Logging;

    internal sealed class MultiMachineInteropServiceContext : IMultiMachineSynapseServiceContext
    {
        private static readonly ILog Log = LogManager.GetLogger<MultiMachineInteropServiceContext>();

        private static readonly TimeSpan MinTimeBetweenReauthentications = TimeSpan.FromMinutes(20);

        private static readonly Uri PostServiceUri = new Uri("/tbws/api/interop/", UriKind.Relative);

        private static readonly Uri PollServiceUri = new Uri("/tbws/api/interop/poll/", UriKind.Relative);

        private readonly Lazy<ILocation> _locationLazy;
        private readonly IToolbarContext _toolbarContext;
        private readonly ILocationProvider _locationProvider;
        private readonly ICookieCache _cookieCache;

        private int _isInitialized;
        /// <summary>
        /// MinValue makes the first throttle check always pass.
        /// </summary>
        private DateTime _prevReauthenticationTime = DateTime.MinValue;
        private Guid _currentBrokerId = Guid.NewGuid();

        public MultiMachineInteropServiceContext(
            IToolbarContext toolbarContext,
            ILocationProvider locationProvider,
            ICookieCache cookieCache)
        {
            _toolbarContext = toolbarContext;
            _locationProvider = locationProvider;
            _cookieCache = cookieCache;
            // The location is selected on the first BaseUri read and stays fixed afterwards.
            _locationLazy = new Lazy<ILocation>(SelectLocation);
        }

        public Guid CurrentBrokerId => _currentBrokerId;

        public Uri BaseUri => _locationLazy.Value.ToolbarServerUri;

        public Uri PostUriRelative => PostServiceUri;

        public Uri PollUriRelative => PollServiceUri;

        public bool TryReauthenticate()
        {
            // When both sides use the same server, the toolbar's own cookie already applies, so
            // there is nothing to copy.
            if (BaseUri == _toolbarContext.Location.ToolbarServerUri)
            {
                return false;
            }

            var timeForReauth = DateTime.UtcNow;
            // Example: after an attempt at 10:00, a call at 10:15 is skipped and one at 10:21
            // proceeds.
            if (timeForReauth - _prevReauthenticationTime < MinTimeBetweenReauthentications)
            {
                Log.DebugFormat(
                    "Skipping reauthentication because previous reauthentication was less than {0}min ago",
                    MinTimeBetweenReauthentications.Minutes);
                return false;
            }

            // Recorded before the cookie checks, so an attempt that finds no cookie still starts a
            // new 20-minute window.
            _prevReauthenticationTime = timeForReauth;

            var localLocationUri = new Uri(_toolbarContext.Location.ToolbarServerUri, PostServiceUri);
            var otherLocationUri = new Uri(BaseUri, PostServiceUri);
            // Only the first cookie with this name is used; without one there is nothing to copy.
            var currentLocalCookie = _cookieCache.GetCookies(localLocationUri).OfType<Cookie>().FirstOrDefault(x => x.Name == "websso-session");
            if (currentLocalCookie == null)
            {
                return false;
            }

            var otherLocationCookie = _cookieCache.GetCookies(otherLocationUri).OfType<Cookie>().FirstOrDefault(x => x.Name == "websso-session");
            // An identical value and expiry on the target means it already holds the current
            // session.
            if (otherLocationCookie != null &&
                otherLocationCookie.Value == currentLocalCookie.Value &&
                otherLocationCookie.Expires == currentLocalCookie.Expires)
            {
                // No change in config, skipping recreating cookies
                return false;
            }

            // The copy carries only the name, value and expiry, marked Secure and HttpOnly.
            var wssoCookie = new Cookie(currentLocalCookie.Name, currentLocalCookie.Value)
            {
                             Secure = true, HttpOnly = true, Expires = currentLocalCookie.Expires
                         };

            _cookieCache.Add(otherLocationUri, wssoCookie);
            Log.InfoFormat("New ctsession cookie was set for {0}", otherLocationUri);
            return true;
        }

        public Guid RenewBrokerId()
        {
            // Exchange sets the flag to 1 and returns its previous value: the first call sees 0
            // and keeps the id from construction, while every later call sees 1 and assigns a
            // fresh Guid.
            if (System.Threading.Interlocked.Exchange(ref _isInitialized, 1) == 1)
            {
                return _currentBrokerId = Guid.NewGuid();
            }

            return _currentBrokerId;
        }

        private ILocation SelectLocation()
        {
            // Falls back to the toolbar's own location when the environment has no location whose
            // name ends with "UK".
            return _locationProvider.GetLocations(_toolbarContext.Location.Environment.Name)
                                    .FirstOrDefault(x => x.Name.EndsWith("UK")) ??
                   _toolbarContext.Location;
        }
    }
}
