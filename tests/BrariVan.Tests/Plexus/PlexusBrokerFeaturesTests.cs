/*
 * Tests how the broker features provider combines feature flags and command-line switches into its
 * feature set. The provider is built by reflection with given switches and an in-memory flag
 * manager, and each case checks one feature bit. Absent flags fall back to whatever default the
 * provider asks for.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Model.Plexus;
using Plexus;
using Xunit;

namespace BrariVan.Tests.Plexus
{
    /// <summary>
    /// Which features the broker is started with, from the feature flags and the command line.
    /// </summary>
    public class PlexusBrokerFeaturesTests
    {
        /// <summary>
        /// The type is resolved by name and built with non-public binding flags, passing the
        /// switches first and the flags second.
        /// </summary>
        private static IPlexusBrokerFeaturesProvider Provider(Dictionary<string, bool> flags, params string[] switches)
        {
            var type = typeof(IPlexusBrokerFeaturesProvider).Assembly.GetType("BrariVan.Toolbar.Foundation.Model.Plexus.PlexusBrokerFeaturesProvider", true);
            return (IPlexusBrokerFeaturesProvider)System.Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { CommandLineSwitches.On(switches), new Flags(flags) }, null);
        }

        [Theory]
        [InlineData(null, false, false)]
        [InlineData(true, false, false)]
        [InlineData(false, false, true)]
        [InlineData(false, true, false)]
        public void InstanceIdValidationIsOnOnlyWhenTheFlagTurnsOffTheDisablingAndNoSwitchDisablesIt(bool? disableFlag, bool disableSwitch, bool validation)
        {
            var flags = new Dictionary<string, bool>();
            if (disableFlag.HasValue)
            {
                flags[FeatureFlags.PlexusDisableInstanceIdValidation] = disableFlag.Value;
            }

            // The DisablePlexusIdValidation switch overrides even a flag that enables validation.
            var provider = Provider(flags, disableSwitch ? new[] { "DisablePlexusIdValidation" } : new string[0]);

            Assert.Equal(validation, provider.Features.HasFlag(BrokerFeatures.IdValidation));
        }

        [Theory]
        [InlineData(false, false, false)]
        [InlineData(true, false, true)]
        [InlineData(false, true, true)]
        public void WssFromTheFlagOrTheSwitchIsWhatClientsAreToldToUse(bool wssFlag, bool wssSwitch, bool useWss)
        {
            // Wss is on when either the flag or the PlexusWss switch is set, as in the cases
            // (true, false) and (false, true).
            var provider = Provider(new Dictionary<string, bool> { [FeatureFlags.PlexusUseWss] = wssFlag }, wssSwitch ? new[] { "PlexusWss" } : new string[0]);

            Assert.Equal(useWss, provider.Features.HasFlag(BrokerFeatures.Wss));
            // UseWSS must agree with the Wss feature bit.
            Assert.Equal(useWss, provider.UseWSS());
        }

        private sealed class Flags : IFeatureFlagManager
        {
            private readonly Dictionary<string, bool> _values;

            public Flags(Dictionary<string, bool> values)
            {
                _values = values;
            }

            public bool Initialized => true;
            /// <summary>
            /// An absent flag returns the caller's default, which is how the null case exercises
            /// the provider's own default.
            /// </summary>
            public bool GetFlagValue(string flagName, bool defaultValue) => _values.TryGetValue(flagName, out var value) ? value : defaultValue;
            public Task<bool> GetFlagValueAsync(string flagName, bool defaultValue) => Task.FromResult(GetFlagValue(flagName, defaultValue));
            public bool GetFlagValueIfInitializedOrDefault(string flagName, bool defaultValue) => GetFlagValue(flagName, defaultValue);
        }
    }
}
