/*
 * Answers whether a permission is granted in a domain by fetching that domain's entitlements and
 * looking for a matching Alias. Any exception is logged and treated as not set, so callers get
 * false instead of an error.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.EntitlementsService;

namespace BrariVan.Toolbar.Foundation.Model.Entitlements
{
    public class EntitlementsService : IEntitlementsService
    {
        private static readonly ILog Log = LogManager.GetLogger<EntitlementsService>();

        private readonly IEntitlementsServiceClient _entitlementsServiceClient;

        public EntitlementsService(IEntitlementsServiceClient entitlementsServiceClient)
        {
            _entitlementsServiceClient = entitlementsServiceClient;
        }

        public async Task<bool> IsPermissionSetSafe(string domainName, string permissionName)
        {
            Log.Info($"Check permission '{domainName}.{permissionName}'");
            bool isSet;
            try
            {
                // The string == comparison is ordinal and case-sensitive; an empty entitlement
                // list yields false.
                isSet = (await _entitlementsServiceClient.GetEntitlements(domainName)).Any(x => x.Alias == permissionName);
            }
            catch (Exception e)
            {
                Log.Error($"Exception while checking '{permissionName}' permission. Consider it as not set", e);
                isSet = false;
            }

            string isSetString = isSet ? "set" : "not set";
            Log.Info($"Permission '{permissionName}' is {isSetString}");
            return isSet;
        }
    }
}
