/*
 * Exposes the public feature-flag interface by forwarding every flag query, and the Initialized
 * state, to the personal feature-flag manager passed to the constructor, so both interfaces always
 * report the same values. Initialization cannot be done through this type: Initialize throws, so
 * the wrapped manager must be initialized through its own interface.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.Lite.Model;

[ManualRegistration]
internal class LitePublicFeatureFlagManager : IPublicFeatureFlagManager
{
    private readonly IPersonalFeatureFlagManager _featureFlagManager;

    public LitePublicFeatureFlagManager(IPersonalFeatureFlagManager featureFlagManager)
    {
        _featureFlagManager = featureFlagManager;
    }

    public bool Initialized => _featureFlagManager.Initialized;

    public Task<bool> GetFlagValueAsync(string flagName, bool defaultValue)
    {
        return _featureFlagManager.GetFlagValueAsync(flagName, defaultValue);
    }

    public bool GetFlagValue(string flagName, bool defaultValue)
    {
        return _featureFlagManager.GetFlagValue(flagName, defaultValue);
    }

    public bool GetFlagValueIfInitializedOrDefault(string flagName, bool defaultValue)
    {
        return _featureFlagManager.GetFlagValueIfInitializedOrDefault(flagName, defaultValue);
    }

    public Task Initialize(string userName)
    {
        // Throws for any user name, including null, before doing any work.
        throw new InvalidOperationException();
    }
}
