/*
 * Returns the names of the user's entitlements for a domain, fetched from the entitlements service
 * client.
 */
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.EntitlementsService;
using BrariVan.Toolbar.Synapse.Client.Provide;

namespace BrariVan.Toolbar.Foundation.Model.Synapse.ServiceProviders
{
    using System;

    internal sealed class PermissionServiceProvider : IPermissionServiceProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<PermissionServiceProvider>();
        private readonly IEntitlementsServiceClient _entitlementsService;
        
        public PermissionServiceProvider(IEntitlementsServiceClient entitlementsService)
        {
            _entitlementsService = entitlementsService;
        }

        public async Task<string[]> GetPermissions(string domain)
        {
            try
            {
                // Exceptions of types other than AggregateException are not caught here and reach
                // the caller unlogged.
                return (await _entitlementsService.GetEntitlements(domain))
                    .Select(x => x.Name).ToArray();
            }
            catch (AggregateException ex)
            {
                // Flatten unwraps nested AggregateExceptions; an outer one holding another with
                // two errors gives a count of 2. Every inner error is logged, and only the first
                // is rethrown, so callers see a plain exception.
                var flatten = ex.Flatten();
                Log.WarnFormat("{0} exceptions happened during invocation of get entitlements method",
                    flatten.InnerExceptions.Count);
                foreach (var innerException in flatten.InnerExceptions)
                {
                    Log.Warn("Exception: ", innerException);
                }

                throw flatten.InnerExceptions.First();
            }
        }
    }
}
