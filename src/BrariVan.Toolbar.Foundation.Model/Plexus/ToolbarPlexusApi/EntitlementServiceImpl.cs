/*
 * Answers permission queries over interop. Each GetPermissions call gets a fresh permission
 * provider from the injected factory, awaits its permissions for the requested domain and copies
 * them into the response's repeated Permissions field. The call context appears in the log lines
 * to record who asked, but the result is not filtered by it.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Immutable;
using BrariVan.Toolbar.Synapse.Client.Provide;
using Generated.BrariVan;
using Plexus;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
    /// <summary>
    /// Returns the caller's permissions for a requested domain.
    /// </summary>
    internal class EntitlementServiceImpl : ToolbarClient.IEntitlementServiceImpl, EntitlementService.IGetPermissionsImpl
    {
        private static readonly ILogger Log = LogManager.GetLogger<EntitlementServiceImpl>();
        private readonly Func<IPermissionServiceProvider> _permissionServiceProviderFactory;

        public EntitlementServiceImpl(
            Func<IPermissionServiceProvider> permissionServiceProviderFactory
        )
        {
            _permissionServiceProviderFactory = permissionServiceProviderFactory;
        }

        public async Task<GetPermissionsResponse> GetPermissions(
            GetPermissionsRequest request,
            MethodCallContext context
        )
        {
            Log.Info("Retrieving permissions for domain '{0}' requested by {1}", request.Domain, context);

            // A new provider is obtained from the factory on every call rather than held for the
            // life of this instance.
            var permissions = await _permissionServiceProviderFactory()
                .GetPermissions(request.Domain)
                .ConfigureAwait(false);
            // The collection initializer adds every returned permission to the repeated field. An
            // empty result gives an empty list, and the log below then reports a count of 0.
            var response = new GetPermissionsResponse { Permissions = { permissions } };

            Log.Info("Retrieved {0} permissions for domain '{1}' requested by {2}", response.Permissions.Count, request.Domain, context);
            return response;
        }
    }
}
