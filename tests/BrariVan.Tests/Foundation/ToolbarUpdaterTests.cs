/*
 * Drives ToolbarUpdaterService.AutoUpdateAsync from start to finish against recording fakes of its
 * directories, context, package manager, file system, timer and manifest service. Each test sets a
 * running version, an activated version and a target manifest. It then checks the result together
 * with the exact calls the service made: packages installed, directories deleted, copied or moved,
 * delays waited and manifests initialized. Every call to a fake is recorded in order, and delays
 * finish at once, so the retry loops run without waiting. Manifest and its DTO come from
 * UpdaterDecisionTests through the static using.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.AutoUpdateService;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Model.Packages;
using BrariVan.Toolbar.Foundation.Model.Packages.OnlinePackages;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UserSettings;
using BrariVan.Toolbar.Model.ToolbarUpdater;
using Xunit;
using static BrariVan.Tests.Foundation.UpdaterDecisionTests;

namespace BrariVan.Tests.Foundation
{
    public class ToolbarUpdaterTests
    {
        /// <summary>
        /// This path is built from the real temp directory, so the expected file calls are built
        /// from the same value rather than from a literal.
        /// </summary>
        private static readonly string NewDirectory = Path.Combine(Path.GetTempPath(), "tb-new");

        /// <summary>
        /// These property reads answer fixed paths, so each directory the service touches can be
        /// recognised in the recorded file calls.
        /// </summary>
        private readonly Fake<IToolbarDirectoriesProvider> _directories = new Fake<IToolbarDirectoriesProvider>()
            .Returns("NewExecutionDirectory", NewDirectory)
            .Returns("ExecutionDirectory", "/tb/running")
            .Returns("DefaultExecutionDirectory", "/tb/current")
            .Returns("RootTempDirectory", "/tb/temp");
        /// <summary>
        /// The running toolbar reports version "1.0", and its location name "GLOBAL" must appear in
        /// every package identifier the service requests.
        /// </summary>
        private readonly Fake<IWritableToolbarContext> _context = new Fake<IWritableToolbarContext>()
            .Returns("Configuration", new Fake<ILocalConfiguration>().Returns("Version", "1.0").Object)
            .Returns("Location", new Fake<ILocation>().Returns("ToolbarPackageLocationName", "GLOBAL").Object);
        /// <summary>
        /// The installed package's directory ends in the requested version. For example, a request
        /// for "2.0" gives "/cache/TBNG/2.0", so the copy source in the recorded calls shows which
        /// version was installed.
        /// </summary>
        private readonly Fake<IPackageManager> _packages = new Fake<IPackageManager>()
            .On("InstallOrUpdatePackage", a => Task.FromResult(new Fake<IPackage>().Returns("InstallationDirectory", "/cache/TBNG/" + ((OnlinePackageInfo)a[0]).PackageIdentifier.Version).Object));
        /// <summary>
        /// DirectoryExists always answers true, so existence checks never steer the service down a
        /// different path.
        /// </summary>
        private readonly Fake<IFileSystem> _files = new Fake<IFileSystem>().Returns("DirectoryExists", true);
        /// <summary>
        /// Delay has no answer and returns a finished task, so retries run at once while each delay
        /// is still recorded with its TimeSpan.
        /// </summary>
        private readonly Fake<ITimedTaskFactory> _timer = new Fake<ITimedTaskFactory>();
        /// <summary>
        /// InitializeCurrentManifest hands back the target it is given. The embedded manifest is
        /// version 0.9, which marks when the service fell back to it.
        /// </summary>
        private readonly Fake<IToolbarComponentManifestService> _manifests = new Fake<IToolbarComponentManifestService>()
            .On("InitializeCurrentManifest", a => a[0])
            .Returns("InitializeEmbeddedManifest", Manifest("0.9"));

        /// <summary>
        /// A TBNG entry of "2.0" in the manifest is installed as is. With no entry (null), the
        /// service falls back to the activated version "1.5".
        /// </summary>
        [Theory]
        [InlineData("2.0", "2.0")]
        [InlineData(null, "1.5")]
        public async Task A_new_version_is_installed_and_staged_in_the_new_directory_and_asks_for_a_restart(string manifestToolbarVersion, string installed)
        {
            var result = await Updater().AutoUpdateAsync(new Progress<IProgressStatus>(), Details("1.5", WithToolbar(manifestToolbarVersion)), new ToolbarSettings());

            Assert.True(result.RestartRequired);
            Assert.Equal(installed, result.TargetVersion);
            var package = (OnlinePackageInfo)_packages.Args("InstallOrUpdatePackage").Single()[0];
            Assert.Equal(new[] { "TBNG", "GLOBAL", installed }, new[] { package.PackageIdentifier.AppKey, package.PackageIdentifier.LocationName, package.PackageIdentifier.Version });
            // The new directory is deleted twice and then filled by copying the installed package
            // into it. The order of these calls is part of what is checked.
            Assert.Equal(new[] { "DeleteDirectorySafe " + NewDirectory, "DeleteDirectorySafe " + NewDirectory, "CopyDirectory /cache/TBNG/" + installed + " " + NewDirectory }, _files.Calls);
        }

        [Fact]
        public async Task Without_a_target_manifest_the_toolbar_turns_to_safe_mode_and_takes_the_activated_version()
        {
            // A null target manifest makes the service switch on safe mode and still target the
            // activated version "1.5" from the details.
            var result = await Updater().AutoUpdateAsync(new Progress<IProgressStatus>(), Details("1.5", null), new ToolbarSettings());

            Assert.Contains("NotifyToolbarSafeModeOn", _context.Calls);
            Assert.Equal("1.5", result.TargetVersion);
        }

        [Fact]
        public async Task The_running_version_needs_no_update_but_the_new_directory_is_cleared()
        {
            // The manifest's TBNG version "1.0" equals the running configuration's version, so
            // nothing is installed. Only the leftover new directory is deleted, once.
            var result = await Updater().AutoUpdateAsync(new Progress<IProgressStatus>(), Details("1.5", WithToolbar("1.0")), new ToolbarSettings());

            Assert.False(result.RestartRequired);
            Assert.Null(result.TargetVersion);
            Assert.Empty(_packages.Calls);
            Assert.Equal(new[] { "DeleteDirectorySafe " + NewDirectory }, _files.Calls);
        }

        [Theory]
        [InlineData("DisableUpdate", null)]
        [InlineData(null, "feature-x")]
        public async Task A_disabled_update_or_a_feature_branch_runs_the_embedded_manifest_and_checks_nothing(string argument, string featureBranch)
        {
            // A null argument means no command-line switch, so that row tests the feature branch
            // alone.
            var arguments = argument == null ? CommandLineSwitches.On() : CommandLineSwitches.On(argument);

            var result = await Updater(arguments).AutoUpdateAsync(new Progress<IProgressStatus>(), Details("1.5", WithToolbar("2.0")), new ToolbarSettings { FeatureBranchKey = featureBranch });

            Assert.False(result.RestartRequired);
            // The only manifest call is to the embedded manifest, and its 0.9 version becomes the
            // current manifest even though the target offers 2.0.
            Assert.Equal(new[] { "InitializeEmbeddedManifest" }, _manifests.Calls);
            Assert.Equal("0.9", ((IToolbarComponentManifestDto)_context.Args("SetCurrentManifest").Single()[0]).Version.ToString());
            Assert.Empty(_packages.Calls);
            Assert.Empty(_files.Calls);
        }

        [Fact]
        public async Task Started_from_the_new_directory_it_moves_itself_to_the_default_one_retrying_until_it_succeeds()
        {
            // Setting this answer after construction replaces the default false, because On keeps
            // only the latest answer for a member name.
            _directories.Returns("IsRunningFromNewInstallationDirectory", true);
            var failures = 2;
            // The first two moves throw IOException and the third succeeds. That gives three
            // recorded moves into "/tb/current" with a one-second delay after each failure.
            _files.On("MoveDirectory", a => failures-- > 0 ? throw new IOException("in use") : (object)null);

            var result = await Updater().AutoUpdateAsync(new Progress<IProgressStatus>(), Details("1.5", WithToolbar("2.0")), new ToolbarSettings());

            Assert.False(result.RestartRequired);
            Assert.Empty(_packages.Calls);
            Assert.Equal(new[] { TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1) }, _timer.Args("Delay").Select(a => (TimeSpan)a[0]));
            // The first copy goes from the default directory to a backup, and its target path is
            // the backup that the last DeleteDirectorySafe must remove.
            var backup = (string)_files.Args("CopyDirectory").First()[1];
            Assert.Equal("/tb/current", _files.Args("CopyDirectory").First()[0]);
            Assert.Equal(3, _files.Args("MoveDirectory").Count(a => (string)a[1] == "/tb/current"));
            Assert.Equal(backup, _files.Args("DeleteDirectorySafe").Last()[0]);
        }

        [Fact]
        public async Task When_the_default_directory_can_never_be_replaced_the_backup_is_restored_and_it_fails()
        {
            _directories.Returns("IsRunningFromNewInstallationDirectory", true);
            // Every transactional delete fails, so the default directory can never be emptied and
            // every retry fails.
            _files.On("DeleteDirectoryAsTransaction", a => throw new IOException("locked"));

            await Assert.ThrowsAsync<ApplicationException>(() => Updater().AutoUpdateAsync(new Progress<IProgressStatus>(), Details("1.5", WithToolbar("2.0")), new ToolbarSettings()));

            // The number of waits is fixed by the service's retry policy, and the test pins it
            // exactly.
            Assert.Equal(33, _timer.Args("Delay").Count);
            var backup = (string)_files.Args("CopyDirectory").First()[1];
            // The only move is the backup going back to "/tb/current". No move into the default
            // directory happened, because the delete before it always failed.
            Assert.Equal(new object[] { backup, "/tb/current" }, _files.Args("MoveDirectory").Single());
        }

        private IToolbarUpdaterService Updater(ICommandLineArguments arguments = null)
        {
            // A fresh service over the shared fakes. With no arguments given, it is built with no
            // command-line switches.
            return new ToolbarUpdaterService(_directories.Object, _context.Object, _packages.Object, _files.Object, _timer.Object, arguments ?? CommandLineSwitches.On(), _manifests.Object);
        }

        private static IToolbarAutoUpdateDetailsDto Details(string activatedVersion, IToolbarComponentManifestDto manifest)
        {
            // Only Version and Manifest are answered, so any other property of the details reads
            // as its type's default.
            return new Fake<IToolbarAutoUpdateDetailsDto>().Returns("Version", activatedVersion).Returns("Manifest", manifest).Object;
        }

        private static IToolbarComponentManifestDto WithToolbar(string toolbarVersion)
        {
            // The manifest's own version "5.0" has no effect on these tests. Only the TBNG entry
            // in the map decides the toolbar version.
            var manifest = Manifest("5.0");
            manifest.AppKeyToVersionMap = new Dictionary<string, IToolbarComponentVersionDto>();
            // Without a version the map stays empty rather than null, so a missing TBNG entry is
            // tested apart from a missing manifest.
            if (toolbarVersion != null)
            {
                manifest.AppKeyToVersionMap["TBNG"] = new Fake<IToolbarComponentVersionDto>().Returns("ActiveVersion", toolbarVersion).Object;
            }

            return manifest;
        }

        /// <summary>
        /// A test double of an interface: members answer what On/Returns set (else their type's
        /// default, or a finished task), and every call is recorded with its arguments.
        /// </summary>
        internal sealed class Fake<T> : RealProxy
        {
            /// <summary>
            /// Answers are keyed by plain member name, with a getter's "get_" prefix stripped.
            /// Overloads of one name therefore share one answer.
            /// </summary>
            private readonly Dictionary<string, Func<object[], object>> _answers = new Dictionary<string, Func<object[], object>>();
            /// <summary>
            /// Each entry holds the raw member name and its input arguments, in call order. Calls
            /// that throw are recorded too.
            /// </summary>
            private readonly List<KeyValuePair<string, object[]>> _calls = new List<KeyValuePair<string, object[]>>();

            /// <summary>
            /// RealProxy needs an interface (or a MarshalByRefObject) type here. Every T used in
            /// these tests is an interface.
            /// </summary>
            public Fake() : base(typeof(T))
            {
            }

            public T Object => (T)GetTransparentProxy();

            /// <summary>Method calls (property reads are not listed), each with its first two string arguments.</summary>
            public IEnumerable<string> Calls => _calls.Select(c => string.Join(" ", new[] { c.Key }.Concat(c.Value.Take(2).OfType<string>())));

            /// <summary>
            /// Returns the argument arrays of every recorded call to the member, in call order, and
            /// an empty list if there were none.
            /// </summary>
            public List<object[]> Args(string member) => _calls.Where(c => c.Key == member).Select(c => c.Value).ToList();

            /// <summary>
            /// A later answer for the same member replaces the earlier one, so a test can override
            /// what a field initializer set up.
            /// </summary>
            public Fake<T> On(string member, Func<object[], object> answer)
            {
                _answers[member] = answer;
                return this;
            }

            /// <summary>
            /// Returns a fixed value whatever the arguments are.
            /// </summary>
            public Fake<T> Returns(string member, object value) => On(member, _ => value);

            /// <summary>
            /// Every call to the transparent proxy lands here. It records the call, works out the
            /// return value, and wraps either the value or the exception in a return message.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = (MethodInfo)call.MethodBase;
                var name = method.Name.StartsWith("get_") ? method.Name.Substring(4) : method.Name;
                // The name is unchanged only for a call that is not a property getter, so property
                // reads are answered but never recorded.
                if (name == method.Name)
                    _calls.Add(new KeyValuePair<string, object[]>(name, call.InArgs));
                try
                {
                    object value = null;
                    if (_answers.TryGetValue(name, out var answer))
                        value = answer(call.InArgs);
                    else if (method.ReturnType == typeof(Task))
                        value = Task.FromResult(0);
                    else if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
                        value = Activator.CreateInstance(method.ReturnType);
                    return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
                }
                catch (Exception e)
                {
                    // An exception thrown by an answer is sent back through the message, so the
                    // proxy rethrows it to the service as if the interface member had failed.
                    return new ReturnMessage(e, call);
                }
            }

        }
    }
}
