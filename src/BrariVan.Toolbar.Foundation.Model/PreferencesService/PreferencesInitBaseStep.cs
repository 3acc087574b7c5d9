using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.PreferencesService
{
    // Facade (from the point of view of the toolbar lifecycle) which just initializes the manager
    // The real caching is encapsulated by the PreferencesManager
    // SharedProject does not allow us to register it in both WithProd and Foundation
    // Implementation is in Foundation.Model/Model (via PreferencesManager)
    // [AbApplicationInitStep] is defined in Foundation.Application - so cannot be added to WithProd
    // Note: in the real app IPreferencesManager should come from the same scope as IToolbarContext (it is set before OnContextReady called)
    internal abstract class PreferencesInitBaseStep
    {
        private static readonly ILog Log = LogManager.GetLogger<PreferencesInitBaseStep>();

        private readonly IToolbarContext _toolbarContext;
        private readonly IPreferencesManager _preferencesManager;
        private readonly IPreferencesManagerLifecycle _preferencesManagerLifecycle;

        protected PreferencesInitBaseStep(IToolbarContext toolbarContext, IPreferencesManager preferencesManager, IPreferencesManagerLifecycle preferencesManagerLifecycle)
        {
            _toolbarContext = toolbarContext;
            _preferencesManager = preferencesManager;
            _preferencesManagerLifecycle = preferencesManagerLifecycle;
        }

        protected async Task Perform()
        {
            // Subscribed before init so that a failed init still saves the state on shutdown.
            _toolbarContext.ToolbarShutdown += OnToolbarShutdown;
            
            // initialize local cache right after the context (session) is ready to be used
            if (await _preferencesManagerLifecycle.TryInit())
            {
                await SetClientPolicies();
            }
        }

        private async Task SetClientPolicies()
        {
            // The default with RetryCount 3 is used when the server copy has no value at this key.
            var policies = await _preferencesManager.GetValueAsync<PreferencesPoliciesDto>("Toolbar/PreferencePolicies", new PreferencesPoliciesDto{RetryCount = 3});
            _preferencesManagerLifecycle.SetClientPolicies(policies);
        }

        private void OnToolbarShutdown(RegisterAsyncOperation registerOperation)
        {
            // The save runs as a registered asynchronous operation, so shutdown can await it
            // rather than have it cut off.
            registerOperation(async () =>
            {
                Log.Info("Saving preferences to local storage on shutdown");
                await _preferencesManagerLifecycle.SaveStateOnDisk();
            });
        }
    }
}
