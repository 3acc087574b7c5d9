/*
 * Builds a new UserPreferencesServiceClient on each `Create` call. Every client gets the same
 * toolbar context and HTTP client factory, plus the caller's additional path and client name. The
 * factory keeps no reference to the clients it creates.
 */
using BrariVan.Toolbar.DataAccess.Http.Infrastructure;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.DataAccess.Http.UserPreferencesService
{
    [ManualRegistration]
    public class PreferencesServiceClientFactory : IPreferencesServiceClientFactory
    {
        private readonly IToolbarContext _toolbarContext;
        private readonly IHttpClientFactory _httpClientFactory;

        public PreferencesServiceClientFactory(IToolbarContext toolbarContext, IHttpClientFactory httpClientFactory)
        {
            _toolbarContext = toolbarContext;
            _httpClientFactory = httpClientFactory;
        }

        public IUserPreferencesServiceClient Create(string additionalPath, string clientName)
        {
            return new UserPreferencesServiceClient(_toolbarContext, _httpClientFactory, additionalPath, clientName);
        }
    }
}
