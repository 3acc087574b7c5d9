/*
 * Creates preference caches, passing the merger factory itself on so each new cache calls it once
 * in its own constructor.
 */
using System;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.DataAccess.UserPreferencesService;

namespace BrariVan.Toolbar.Foundation.Model.PreferencesService
{
    [ManualRegistration]
    public class PreferencesCacheFactory : IPreferencesCacheFactory
    {
        private readonly Func<IJObjectMerger> _mergerFactory;
        private readonly IPreferenceUpdateBuilder _preferenceUpdateBuilder;

        public PreferencesCacheFactory(Func<IJObjectMerger> mergerFactory, IPreferenceUpdateBuilder preferenceUpdateBuilder)
        {
            _mergerFactory = mergerFactory;
            _preferenceUpdateBuilder = preferenceUpdateBuilder;
        }

        public IPreferencesCache Create()
        {
            // A new cache is built on every call, so callers that need to share state must share
            // the returned instance.
            return new PreferencesCache(_mergerFactory, _preferenceUpdateBuilder);
        }
    }
}
