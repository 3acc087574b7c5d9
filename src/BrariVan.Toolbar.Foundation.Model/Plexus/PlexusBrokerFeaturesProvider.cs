/*
 * Works out which broker features are switched on by combining a remote feature flag with a
 * command-line switch for each one. The feature set is computed once, lazily, logged, and cached
 * as BrokerFeatures bits. ForceTls12 is evaluated and logged afresh on each call.
 */
using System;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation.Configuration;
using Plexus;
using CommandLineArgument = BrariVan.Toolbar.Foundation.Configuration.CommandLineArgumentNames;
using LogManager = Common.Logging.LogManager;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
    [ManualRegistration]
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class PlexusBrokerFeaturesProvider : IPlexusBrokerFeaturesProvider
    {
        /// <summary>
        /// Defaults used when the flag manager has no value. With these defaults, ID validation is
        /// off and both WSS and TLS 1.2 forcing stay off unless switched on.
        /// </summary>
        private const bool DefaultDisableIdValidationFlagValue = true;
        private const bool DefaultUseWssFlagValue = false;
        private const bool DefaultForceTls12FeatureFlagValue = false;

        private static readonly ILog Log = LogManager.GetLogger<PlexusBrokerFeaturesProvider>();

        private readonly ICommandLineArguments _commandLineArguments;
        private readonly IFeatureFlagManager _featureFlagManager;
        /// <summary>
        /// Deferred so that the flag manager and the arguments are read on first access to
        /// Features, not at construction.
        /// </summary>
        private readonly Lazy<BrokerFeatures> _features;

        public BrokerFeatures Features => _features.Value;

        public PlexusBrokerFeaturesProvider(ICommandLineArguments commandLineArguments, IFeatureFlagManager featureFlagManager)
        {
            _commandLineArguments = commandLineArguments;
            _featureFlagManager = featureFlagManager;
            _features = new Lazy<BrokerFeatures>(GetBrokerFeatures);
        }

        /// <summary>
        /// Starts from None and ORs in each enabled flag. For example, validation on and WSS off
        /// yields just IdValidation.
        /// </summary>
        private BrokerFeatures GetBrokerFeatures()
        {
            BrokerFeatures features = BrokerFeatures.None;
            if (IsIdValidationEnabled())
                features |= BrokerFeatures.IdValidation;

            if (IsWssEnabled())
                features |= BrokerFeatures.Wss;

            Log.Info($"Plexus broker features: {features}");

            return features;
        }

        private bool IsIdValidationEnabled()
        {
            bool featureFlagValue = _featureFlagManager.GetFlagValue(
                BrariVan.Toolbar.Foundation.Configuration.FeatureFlags.PlexusDisableInstanceIdValidation, DefaultDisableIdValidationFlagValue);
            bool cmdLineValue = _commandLineArguments.DisablePlexusIdValidation;
            Log.Info($"Feature flag '{BrariVan.Toolbar.Foundation.Configuration.FeatureFlags.PlexusDisableInstanceIdValidation}': {featureFlagValue}, " +
                     $"cmd arg '{CommandLineArgument.DisablePlexusIdValidation}': {cmdLineValue}");
            // Either source can disable validation: it stays on only when both the flag and the
            // argument are false.
            return !(featureFlagValue || cmdLineValue);
        }

        private bool IsWssEnabled()
        {
            var featureFlagValue = _featureFlagManager.GetFlagValue(
                BrariVan.Toolbar.Foundation.Configuration.FeatureFlags.PlexusUseWss, DefaultUseWssFlagValue);
            bool cmdLineValue = _commandLineArguments.PlexusWss;
            Log.Info($"Feature flag '{BrariVan.Toolbar.Foundation.Configuration.FeatureFlags.PlexusUseWss}': {featureFlagValue}, " +
                     $"cmd arg '{CommandLineArgument.PlexusWss}': {cmdLineValue}");
            // Either source alone is enough to switch WSS on.
            return featureFlagValue || cmdLineValue;
        }

        /// <summary>
        /// Not cached, unlike Features, so each call queries the flag manager and writes a log
        /// line. The config provider calls it while building its lazy environment.
        /// </summary>
        public bool ForceTls12()
        {
            var featureFlagValue = _featureFlagManager.GetFlagValue(BrariVan.Toolbar.Foundation.Configuration.FeatureFlags.PlexusForceTls12, DefaultForceTls12FeatureFlagValue);
            bool cmdLineValue = _commandLineArguments.PlexusTls12;
            Log.Info($"Feature flag '{BrariVan.Toolbar.Foundation.Configuration.FeatureFlags.PlexusForceTls12}': {featureFlagValue}, " +
                     $"cmd arg '{CommandLineArgument.PlexusTls12}': {cmdLineValue}");
            return featureFlagValue || cmdLineValue;
        }
    }
}
