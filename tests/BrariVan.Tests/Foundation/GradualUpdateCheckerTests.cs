/*
 * Checks GradualUpdateChecker.IsRestartRequired with hand-written fakes: an update server that
 * records the login it is asked about, a manifest cache that always returns one fixed manifest, a
 * real-time clock and a minimal session. Manifest and CommandLineSwitches.On come from
 * UpdaterDecisionTests through the using static. Each case builds its own checker and a new
 * ToolbarContext, and the cases together map out when the server is consulted at all, when its
 * answer forces a restart, and what happens when it throws. The arguments to IsRestartRequired are
 * the running manifest, the current session and the previous login name.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.MISService;
using BrariVan.Toolbar.Foundation.Time;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Model.ToolbarUpdater;
using Xunit;
using static BrariVan.Tests.Foundation.UpdaterDecisionTests;

namespace BrariVan.Tests.Foundation
{
    public class GradualUpdateCheckerTests
    {
        [Fact]
        public async Task Another_user_with_a_newer_manifest_that_cannot_be_preloaded_needs_a_restart()
        {
            // The server answers Success with a 2.0 manifest, while the saved current manifest is
            // 1.0.
            var server = new UpdateServer(AutoUpdateResultType.Success, Manifest("2.0"));
            var checker = Checker(server, current: Manifest("1.0"));

            // The login sent to the server is the session's own login, not the previous login name
            // passed as the third argument.
            Assert.True(await checker.IsRestartRequired(Manifest("1.0"), new UserSession("jdoe"), "asmith"));
            Assert.Equal(new[] { "jdoe" }, server.AskedFor);
        }

        [Fact]
        public async Task The_same_user_an_update_switch_or_a_local_user_skips_the_server()
        {
            var server = new UpdateServer(AutoUpdateResultType.Success, Manifest("2.0"));

            // The session's login equals the previous login name, so no server call is made.
            Assert.False(await Checker(server, Manifest("1.0")).IsRestartRequired(Manifest("1.0"), new UserSession("jdoe"), "jdoe"));
            // The DisableUpdate switch alone stops the check, even though the logins differ.
            Assert.False(await Checker(server, Manifest("1.0"), "DisableUpdate").IsRestartRequired(Manifest("1.0"), new UserSession("jdoe"), "asmith"));
            // A LocalAnonymous login type stops the check as well, with logins that differ.
            Assert.False(await Checker(server, Manifest("1.0")).IsRestartRequired(Manifest("1.0"), new UserSession("jdoe", LoginType.LocalAnonymous), "asmith"));
            // All three checkers share one server, so this empty list proves that none of the
            // three cases reached it.
            Assert.Empty(server.AskedFor);
        }

        [Fact]
        public async Task No_restart_for_the_same_version_a_failed_answer_or_a_preloadable_manifest()
        {
            var sameVersion = new UpdateServer(AutoUpdateResultType.Success, Manifest("1.0"));
            var timeout = new UpdateServer(AutoUpdateResultType.Timeout, Manifest("2.0"));
            // The extra arguments build a 2.0 manifest that the test's name calls preloadable; it
            // is answered with Success like the others.
            var preloadable = new UpdateServer(AutoUpdateResultType.Success, Manifest("2.0", DateTimeOffset.UtcNow.AddDays(1), "1.0"));

            // The server offers the same version that is already running, so nothing changes.
            Assert.False(await Checker(sameVersion, Manifest("1.0")).IsRestartRequired(Manifest("1.0"), new UserSession("jdoe"), "asmith"));
            // A Timeout result type is an answer rather than an exception, and it forces no
            // restart even though it carries a newer manifest.
            Assert.False(await Checker(timeout, Manifest("1.0")).IsRestartRequired(Manifest("1.0"), new UserSession("jdoe"), "asmith"));
            Assert.False(await Checker(preloadable, Manifest("1.0")).IsRestartRequired(Manifest("1.0"), new UserSession("jdoe"), "asmith"));
        }

        [Fact]
        public async Task A_failing_server_turns_safe_mode_on_and_forces_no_restart()
        {
            var context = new ToolbarContext();
            // A null result type makes the fake throw TimeoutException; the context is kept in a
            // variable so safe mode can be checked afterwards.
            var checker = new GradualUpdateChecker(new UpdateServer(null, null), context, ManifestService(Manifest("1.0")), CommandLineSwitches.On());

            // The exception does not reach the caller: the check answers false instead.
            Assert.False(await checker.IsRestartRequired(Manifest("1.0"), new UserSession("jdoe"), "asmith"));
            // The failed check is recorded by turning safe mode on in the context that was passed
            // to the checker.
            Assert.True(context.IsToolbarSafeModeOn);
        }

        /// <summary>
        /// Every call builds a new ToolbarContext, so safe mode set by one case can never leak into
        /// another; args are passed on as command-line switches.
        /// </summary>
        private static GradualUpdateChecker Checker(UpdateServer server, IToolbarComponentManifestDto current, params string[] args)
        {
            return new GradualUpdateChecker(server, new ToolbarContext(), ManifestService(current), CommandLineSwitches.On(args));
        }

        private static ToolbarComponentManifestService ManifestService(IToolbarComponentManifestDto current)
        {
            // The background checker gets an empty switch set and a real-time clock, whatever
            // switches the checker itself was given.
            return new ToolbarComponentManifestService(new SavedManifest(current), new BackgroundUpdateChecker(CommandLineSwitches.On(), new Clock()));
        }

        private sealed class UpdateServer : IAutoUpdateServiceClient
        {
            /// <summary>
            /// Nullable on purpose: null makes TryGetToolbarUpdateInfo throw instead of answering.
            /// </summary>
            private readonly AutoUpdateResultType? _resultType;
            private readonly IToolbarComponentManifestDto _manifest;
            /// <summary>
            /// Receives the lastLoginName of every answered call; a throwing call is never
            /// recorded, because the throw comes before the Add.
            /// </summary>
            public readonly List<string> AskedFor = new List<string>();

            public UpdateServer(AutoUpdateResultType? resultType, IToolbarComponentManifestDto manifest)
            {
                _resultType = resultType;
                _manifest = manifest;
            }

            public Task<IAutoUpdateResult> TryGetToolbarUpdateInfo(ILocation location, bool saveToLocalStorage, string lastLoginName, string specificVersion = null)
            {
                if (_resultType == null)
                {
                    throw new TimeoutException("auto-update service unreachable");
                }

                AskedFor.Add(lastLoginName);
                // Only Manifest is filled in on the details; every other detail stays at its
                // default.
                return Task.FromResult<IAutoUpdateResult>(new Result { ResultType = _resultType.Value, AutoUpdateDetails = new Details { Manifest = _manifest } });
            }

            /// <summary>
            /// Throws, so any read from local storage during a check fails the test.
            /// </summary>
            public Task<IToolbarAutoUpdateDetailsDto> TryLoadingToolbarUpdateInfoFromLocalStorage() => throw new NotSupportedException();
        }

        private sealed class Result : IAutoUpdateResult
        {
            public IToolbarAutoUpdateDetailsDto AutoUpdateDetails { get; set; }
            public AutoUpdateResultType ResultType { get; set; }
        }

        private sealed class Details : IToolbarAutoUpdateDetailsDto
        {
            public string Name { get; set; }
            public string Location { get; set; }
            public string Url { get; set; }
            public string HashAlgorithm { get; set; }
            public string Hash { get; set; }
            public long PackageSizeBytes { get; set; }
            public string Version { get; set; }
            public string CustomParameters { get; set; }
            public string ExecutableName { get; set; }
            public IToolbarComponentManifestDto Manifest { get; set; }
        }

        private sealed class SavedManifest : ILocalToolbarComponentManifestCache
        {
            private readonly IToolbarComponentManifestDto _current;

            public SavedManifest(IToolbarComponentManifestDto current)
            {
                _current = current;
            }

            /// <summary>
            /// Both load methods return the same manifest, so the current manifest and the updated
            /// one never differ in these tests.
            /// </summary>
            public IToolbarComponentManifestDto LoadCurrentManifest() => _current;
            public IToolbarComponentManifestDto LoadUpdatedOrCurrentManifest() => _current;
            /// <summary>
            /// The embedded load and both saves throw, so a check that reads the embedded manifest
            /// or writes a manifest fails the test.
            /// </summary>
            public IToolbarComponentManifestDto LoadEmbeddedManifest() => throw new NotSupportedException();
            public void SaveCurrentManifest(IToolbarComponentManifestDto manifest) => throw new NotSupportedException();
            public void SaveUpdatedManifest(IToolbarComponentManifestDto manifest) => throw new NotSupportedException();
        }

        private sealed class Clock : IDateTimeService
        {
            public DateTimeOffset Now() => DateTimeOffset.Now;
            public DateTimeOffset UtcNow() => DateTimeOffset.UtcNow;
            /// <summary>
            /// The time zone is fixed to UTC, while Now still reads the machine's local clock.
            /// </summary>
            public TimeZoneInfo GetTimeZone() => TimeZoneInfo.Utc;
        }

        private sealed class UserSession : ISession
        {
            /// <summary>
            /// LoginType defaults to Password; only the local-user case passes LocalAnonymous.
            /// </summary>
            public UserSession(string userLogin, LoginType loginType = LoginType.Password)
            {
                UserLogin = userLogin;
                LoginType = loginType;
            }

            public string UserLogin { get; }
            public LoginType LoginType { get; }
            public IdentityProviderType? IdentityProvider => null;
            public SecureString SamlAssertion => null;
            public SecureString FullSamlAssertion => null;
            public SecureString WebSsoSamlAssertion => null;
            public SecureString CidpSamlAssertion => null;
            public bool IsUserInternal => false;
            public bool IsRbasUser => false;
            public bool IsDigipassMigration => false;
            public bool HasSecurityQuestions => false;
            /// <summary>
            /// Fixed session values; the remaining time and the expiry both come to eight hours
            /// from now.
            /// </summary>
            public TimeSpan RemainingTime => TimeSpan.FromHours(8);
            public int? PasswordRemainingDays => null;
            public DateTimeOffset SessionCreatedUtc => DateTimeOffset.UtcNow;
            public DateTimeOffset? LastLoginTimeUtc => null;
            public DateTimeOffset ExpiryDateUtc => DateTimeOffset.UtcNow.AddHours(8);
            public WebSsoConnectionType? ConnectionType => null;
            public IReadOnlyList<string> LinkedSecondaryLogins => new string[0];
            public DateTimeOffset? PasswordExpiryDate => null;
            public bool RememberUsername { get; set; }
        }
    }
}
