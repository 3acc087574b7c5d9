/*
 * Checks ToolbarDirectoriesProvider's paths against values computed here from the location of the
 * assembly that contains it. That assembly's directory is the execution directory, and its parent
 * is the installation directory, under which Apps, UserSettings and Logs sit. User and app names
 * in a path have slashes turned into underscores, a version path keeps its separators, and each
 * temp directory path is new under one root.
 */
using System.IO;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using Xunit;

namespace BrariVan.Tests.Foundation
{
    public class ToolbarDirectoriesTests
    {
        private readonly string _executionDirectory;
        private readonly string _installationDirectory;
        private readonly ToolbarDirectoriesProvider _directories;

        public ToolbarDirectoriesTests()
        {
            // As the Foundation module joins them: the entry assembly decides where everything is.
            var entryAssemblyProvider = new EntryAssemblyProvider(typeof(ToolbarDirectoriesProvider).Assembly);
            _directories = new ToolbarDirectoriesProvider(new PathService(entryAssemblyProvider), entryAssemblyProvider);
            _executionDirectory = Path.GetDirectoryName(typeof(ToolbarDirectoriesProvider).Assembly.Location);
            // The installation directory is computed from the assembly location, not read from the
            // provider, so the test does not check the provider against its own answer.
            _installationDirectory = Directory.GetParent(_executionDirectory).FullName;
        }

        [Fact]
        public void Toolbar_directories_sit_beside_the_execution_directory()
        {
            Assert.Equal(_executionDirectory, _directories.ExecutionDirectory);
            Assert.Equal(Path.Combine(_installationDirectory, "Apps"), _directories.AppsDirectory);
            Assert.Equal(Path.Combine(_installationDirectory, "UserSettings"), _directories.UserSettingsDirectory);
            Assert.Equal(Path.Combine(_installationDirectory, "Logs", "Toolbar"), _directories.ToolbarLogDirectory);
            Assert.Equal(Path.GetFullPath(_installationDirectory), _directories.InstallationDirectory);
            // The host executable sits in the execution directory, not in the installation
            // directory.
            Assert.Equal(Path.Combine(_executionDirectory, "BrariVan.Toolbar.Synapse.Host.exe"), _directories.SynapseHostFilePath);
            Assert.Equal(Path.Combine(_installationDirectory, "UserSettings", "SynapseMetadata"), _directories.SynapseMetadataDirectory);
        }

        [Fact]
        public void User_and_app_parts_of_a_path_are_escaped_but_the_version_is_not()
        {
            // "dom/user" becomes the folder dom_user, and app "a/b" becomes App_a_b.json.
            Assert.Equal(
                Path.Combine(_installationDirectory, "UserSettings", "dom_user", "App_a_b.json"),
                _directories.GetAppCacheFilePath("dom/user", "a/b"));
            Assert.Equal(
                Path.Combine(_installationDirectory, "Apps", "key", "loc_x", "1.0"),
                _directories.GetApplicationVersionDirectory("key", "loc/x", "1.0"));
            // A version containing a separator stays nested: "1" then "0".
            Assert.Equal(
                Path.Combine(_installationDirectory, "Apps", "key", "loc", "1", "0"),
                _directories.GetApplicationVersionDirectory("key", "loc", Path.Combine("1", "0")));
        }

        [Fact]
        public void Temp_directories_are_new_each_time_under_one_root()
        {
            var first = _directories.GetUniqueTempDirectoryPath();
            var second = _directories.GetUniqueTempDirectoryPath();

            // Two calls give different paths that share RootTempDirectory as their parent.
            Assert.NotEqual(first, second);
            Assert.Equal(_directories.RootTempDirectory, Path.GetDirectoryName(first));
        }
    }
}
