/*
 * Checks that the "always on top" choice is saved in the settings files and read back on the next
 * start. A service is built over a temporary settings folder, initialized, and then a signed-in
 * session is attached to its context. Once signed in, it stores the choice. A second service on a
 * fresh context, with no one signed in, must then read the same choice back. The context is shared
 * between the settings provider and the test, so the sign-in only has to happen once.
 */
using System.IO;
using System.Threading.Tasks;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.IO;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.UI.Screens.MainWindow.Settings;
using Xunit;

namespace BrariVan.Tests.Toolbar
{
    // "Always on top" over the settings files: the service reads the choice at start, before
    // sign-in, and the user changes it once signed in.
    public class TopmostToolbarTests
    {
        [Fact]
        public async Task A_choice_made_after_sign_in_is_what_the_next_start_reads()
        {
            // The random name keeps each run in its own folder, so a choice left over from an
            // earlier run can't satisfy the assertion.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // The subfolder carries the same name as the login the fake session reports below.
            Directory.CreateDirectory(Path.Combine(folder, "carol"));
            var context = new ToolbarContext();
            var first = Service(folder, context);
            await first.Initialize();
            // The sign-in comes after Initialize, the same order as at start-up, so the saved
            // choice belongs to a session that began signed out.
            context.LoggedIn(new ToolbarUpdaterTests.Fake<ISession>().Returns("UserLogin", "carol").Object);
            await first.SetTopmost(true);

            // The fresh context never signs in, so this service sees what a start before sign-in
            // would see.
            var next = Service(folder, new ToolbarContext());
            await next.Initialize();

            Assert.True(next.IsTopmost);
            Directory.Delete(folder, true);
        }

        private static TopmostToolbarService Service(string folder, IToolbarContext context)
        {
            var directories = new ToolbarUpdaterTests.Fake<ISettingDirectoryProvider>().Returns("UserSettingsDirectory", folder).Object;
            // Every service built here reads the same folder, which is how the second one sees
            // what the first one wrote.
            var settings = new SettingsProvider(() => new FileSystem(), () => directories, context, new PathService(null));
            // The feature-flag fake answers false to every flag query, so no flag changes what the
            // service reads.
            return new TopmostToolbarService(settings, new ToolbarUpdaterTests.Fake<IFeatureFlagManager>().Returns("GetFlagValueAsync", Task.FromResult(false)).Object);
        }
    }
}
