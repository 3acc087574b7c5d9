/*
 * Checks the web app style cache against a hand-built preferences fake. The first test answers the
 * preference read with one app-to-entry-point item and checks lookups. The second test makes the
 * read throw and checks that nothing maps. Lookups are checked only after InitializeAsync has
 * completed, and the first test also expects exactly one preference call.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Tests.Foundation;
using Xunit;

namespace BrariVan.Tests.AppLaunch
{
    // The web app style cache: the preference mapping app keys to the Magneto browser window a
    // web app opens in, read once at startup and looked up as apps are built.
    public class WebAppStyleCacheTests
    {
        [Fact]
        public async Task App_keys_map_case_insensitively_to_their_entry_point_once_the_preference_is_read()
        {
            // The fake answers GetValueAsync by filling the configuration object it was handed.
            // The item type is found by reflection from the generic list property, because the
            // test does not name it. Passing true to CreateInstance allows a nonpublic
            // constructor.
            var preferences = new ToolbarUpdaterTests.Fake<IPreferencesManager>().On("GetValueAsync", args =>
            {
                Assert.Equal("Toolbar/Magneto/Web/ApplicationToWebEntryPoint", args[0]);
                var configuration = args[1];
                var items = (IList)configuration.GetType().GetProperty("WebEntryPointConfigItem").GetValue(configuration);
                var itemType = items.GetType().GetGenericArguments()[0];
                var item = Activator.CreateInstance(itemType, true);
                itemType.GetProperty("AppKey").SetValue(item, "Notes");
                itemType.GetProperty("EntryPointKey").SetValue(item, "UntabbableBrowserWindow");
                items.Add(item);
                // FromResult is closed over the runtime configuration type, so the returned object
                // is a Task of that exact type and not a Task of object.
                return typeof(Task).GetMethod("FromResult").MakeGenericMethod(configuration.GetType()).Invoke(null, new[] { configuration });
            });
            var cache = new WebAppStyleCache(new Lazy<IPreferencesManager>(() => preferences.Object));

            await cache.InitializeAsync();

            // Looking up "NOTES" finds the entry stored as "Notes", so keys compare
            // case-insensitively; an unknown key gives false and a null entry point.
            Assert.True(cache.TryGetWebApplicationEntryPointKey("NOTES", out var entryPoint));
            Assert.Equal("UntabbableBrowserWindow", entryPoint);
            Assert.False(cache.TryGetWebApplicationEntryPointKey("Portal", out entryPoint));
            Assert.Null(entryPoint);
            // A single recorded call shows the preference was read once during InitializeAsync and
            // not again for each lookup.
            Assert.Single(preferences.Calls);
        }

        [Fact]
        public async Task An_unreadable_preference_leaves_every_app_its_own_entry_point()
        {
            // A TimeoutException from the read must not escape InitializeAsync, and the cache then
            // holds no mappings.
            var preferences = new ToolbarUpdaterTests.Fake<IPreferencesManager>().On("GetValueAsync", _ => throw new TimeoutException());
            var cache = new WebAppStyleCache(new Lazy<IPreferencesManager>(() => preferences.Object));

            await cache.InitializeAsync();

            Assert.False(cache.TryGetWebApplicationEntryPointKey("Notes", out var entryPoint));
            Assert.Null(entryPoint);
        }
    }
}
