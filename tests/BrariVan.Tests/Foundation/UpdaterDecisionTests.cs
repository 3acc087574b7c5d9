/*
 * Checks the two decisions the updater depends on. One is whether ToolbarComponentManifestService
 * keeps the running manifest or takes the target as current. The other is when
 * BackgroundUpdateChecker allows a background update. A fixed clock and an in-memory manifest
 * cache make both decisions repeatable. The Manifest helper and ManifestDto are internal so that
 * the updater tests can build the same manifests.
 */
using System;
using System.Collections.Generic;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Time;
using BrariVan.Toolbar.Model.ToolbarUpdater;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    public class UpdaterDecisionTests
    {
        /// <summary>
        /// Every deadline in these tests is set relative to this one UTC instant, and the fake
        /// clock reports it as the current time.
        /// </summary>
        private static readonly DateTimeOffset Now = new DateTimeOffset(2026, 12, 13, 12, 0, 0, TimeSpan.Zero);

        [Fact]
        public void A_preloadable_target_keeps_the_running_manifest_and_any_other_target_replaces_it()
        {
            var cache = new ManifestCache { Current = Manifest("1.0") };
            var service = new ToolbarComponentManifestService(cache, Checker());

            // Deadline one day ahead, minimum previous version equal to the current 1.0. This
            // target can be preloaded, so the current manifest object is returned and nothing is
            // saved.
            var preloadable = Manifest("2.0", deadline: Now.AddDays(1), minPrevious: "1.0");
            Assert.Same(cache.Current, service.InitializeCurrentManifest(preloadable));
            Assert.Empty(cache.SavedCurrent);

            // With no preload section, the target itself becomes current and is saved exactly
            // once.
            var withoutPreload = Manifest("2.0");
            Assert.Same(withoutPreload, service.InitializeCurrentManifest(withoutPreload));
            Assert.Equal(new[] { withoutPreload }, cache.SavedCurrent);
        }

        /// <summary>
        /// Each row gives a label, the current manifest, the target manifest and the expected
        /// answer. The label only names the row in test output.
        /// </summary>
        public static IEnumerable<object[]> BackgroundCases()
        {
            yield return new object[] { "no manifests", null, null, false };
            yield return new object[] { "no current manifest", null, Manifest("2.0", Now.AddDays(1), "1.0"), false };
            yield return new object[] { "same version", Manifest("2.0"), Manifest("2.0", Now.AddDays(1), "1.0"), false };
            yield return new object[] { "older target", Manifest("3.0"), Manifest("2.0", Now.AddDays(1), "1.0"), false };
            yield return new object[] { "no preload section", Manifest("1.0"), Manifest("2.0"), false };
            // The current version 1.0 is below the minimum previous version 1.5, so a background
            // update is refused even though the deadline has not passed.
            yield return new object[] { "current below the minimum previous", Manifest("1.0"), Manifest("2.0", Now.AddDays(1), "1.5"), false };
            // One second past the deadline refuses the update, while the next row, exactly at the
            // deadline, allows it. So the deadline is inclusive.
            yield return new object[] { "deadline passed", Manifest("1.0"), Manifest("2.0", Now.AddSeconds(-1), "1.0"), false };
            yield return new object[] { "at the deadline", Manifest("1.0"), Manifest("2.0", Now, "1.0"), true };
            yield return new object[] { "newer, preloadable, before the deadline", Manifest("1.5"), Manifest("2.0", Now.AddDays(1), "1.0"), true };
        }

        [Theory]
        [MemberData(nameof(BackgroundCases))]
        public void Background_update_needs_a_newer_preloadable_manifest_before_its_deadline(string _, IToolbarComponentManifestDto current, IToolbarComponentManifestDto target, bool allowed)
        {
            // A fresh checker with no switches is used, so only the manifests and the fixed clock
            // decide the answer.
            Assert.Equal(allowed, Checker().IsUpdateInBackgroundAllowed(current, target));
        }

        [Theory]
        [InlineData("DisableUpdate")]
        [InlineData("DisableBackgroundUpdate")]
        public void Either_command_line_switch_refuses_a_background_update(string argument)
        {
            var checker = Checker(argument);

            // These manifests would be allowed without switches, as the last background case
            // shows, so a false here can only come from the switch.
            Assert.False(checker.IsUpdateInBackgroundAllowed(Manifest("1.0"), Manifest("2.0", Now.AddDays(1), "1.0")));
        }

        private static BackgroundUpdateChecker Checker(params string[] args)
        {
            // The arguments are built from the given switch names. Passing none means no switch is
            // on.
            return new BackgroundUpdateChecker(CommandLineSwitches.On(args), new FixedClock());
        }

        /// <summary>
        /// A deadline adds a preload section and also needs minPrevious, because Version.Parse
        /// throws on null. Without a deadline, minPrevious is ignored. Versions need at least
        /// major.minor, for example "2.0".
        /// </summary>
        internal static ManifestDto Manifest(string version, DateTimeOffset? deadline = null, string minPrevious = null)
        {
            return new ManifestDto
            {
                Version = Version.Parse(version),
                UpdatePreloadInfo = deadline == null ? null : new Preload { UpdateDeadlineUtc = deadline.Value.UtcDateTime, MinAllowedPreviousVersion = Version.Parse(minPrevious) }
            };
        }

        /// <summary>
        /// A settable test DTO, so WithToolbar in the updater tests can attach an app-key map after
        /// construction.
        /// </summary>
        internal sealed class ManifestDto : IToolbarComponentManifestDto
        {
            public Version Version { get; set; }
            public string VersionString => Version?.ToString();
            public IToolbarUpdatePreloadDto UpdatePreloadInfo { get; set; }
            public IDictionary<string, IToolbarComponentVersionDto> AppKeyToVersionMap { get; set; }
            /// <summary>
            /// Theory output shows a manifest as its version number.
            /// </summary>
            public override string ToString() => Version.ToString();
        }

        private sealed class Preload : IToolbarUpdatePreloadDto
        {
            public DateTime UpdateDeadlineUtc { get; set; }
            public Version MinAllowedPreviousVersion { get; set; }
            public IToolbarUpdatePreloadPackageDto[] PackagesToPreload { get; set; }
        }

        private sealed class FixedClock : IDateTimeService
        {
            /// <summary>
            /// The local and UTC readings are the same instant, so the result does not depend on
            /// the machine's time zone.
            /// </summary>
            public DateTimeOffset Now() => UpdaterDecisionTests.Now.ToLocalTime();
            public DateTimeOffset UtcNow() => UpdaterDecisionTests.Now;
            public TimeZoneInfo GetTimeZone() => TimeZoneInfo.Utc;
        }

        /// <summary>
        /// An in-memory cache that always returns Current and records every SaveCurrentManifest
        /// call. Members the service must not use throw NotSupportedException, which fails the test
        /// if they are called.
        /// </summary>
        private sealed class ManifestCache : ILocalToolbarComponentManifestCache
        {
            public IToolbarComponentManifestDto Current;
            public readonly List<IToolbarComponentManifestDto> SavedCurrent = new List<IToolbarComponentManifestDto>();

            public IToolbarComponentManifestDto LoadCurrentManifest() => Current;
            public IToolbarComponentManifestDto LoadUpdatedOrCurrentManifest() => Current;
            public IToolbarComponentManifestDto LoadEmbeddedManifest() => throw new NotSupportedException();
            public void SaveCurrentManifest(IToolbarComponentManifestDto manifest) => SavedCurrent.Add(manifest);
            public void SaveUpdatedManifest(IToolbarComponentManifestDto manifest) => throw new NotSupportedException();
        }
    }
}
