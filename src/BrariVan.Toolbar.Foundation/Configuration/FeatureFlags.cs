namespace BrariVan.Toolbar.Foundation.Configuration
{
    /// <summary>
    /// Names of the feature flags the Plexus broker set-up reads.
    /// </summary>
    public static class FeatureFlags
    {
        public const string PlexusDisableInstanceIdValidation = "toolbar.plexus.disable_instance_id_validation";
        public const string PlexusUseWss = "toolbar.plexus.use_wss";
        public const string PlexusForceTls12 = "toolbar.plexus.force_tls12";
    }
}
