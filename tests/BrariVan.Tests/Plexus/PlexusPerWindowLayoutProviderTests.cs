/*
 * Tests the per-window layout provider, which filters the full layout for a request. Three windows
 * are used: one both running and saved, one only running, one only saved. A request picks which
 * side of each window to keep, which window ids to include, and whether tab layouts stay as
 * content, become a hash or are dropped. A fake whole-layout provider returns the same three
 * windows for every call.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Tests.Foundation;
using BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi;
using Generated.BrariVan;
using Xunit;

namespace BrariVan.Tests.Plexus
{
    public class PlexusPerWindowLayoutProviderTests
    {
        /// <summary>
        /// Each window has a single tab whose Content is the given string, so the tests can tell
        /// which side's layout came through.
        /// </summary>
        private static OptionalWindowInfo Info(string id, string content) => new OptionalWindowInfo
        {
            Info = new WindowInfo
            {
                WindowId = new WindowId { Value = id },
                Area = new Area { TabsArea = new TabsArea { Tabs = { new Tab { Title = "t", Content = content } } } }
            }
        };

        // "both" runs and is saved, "running" only runs, "saved" is only saved.
        private static Task<PerWindowLayoutResponse> Filter(WindowStateType state, IncludeInnerLayoutType innerLayout, params string[] ids)
        {
            // The "running" and "saved" windows have an empty OptionalWindowInfo on their missing
            // side, and Info is null there.
            var layout = new PerWindowLayoutResponse
            {
                Windows =
                {
                    new StorableWindow { Running = Info("both", "running layout"), Saved = Info("both", "saved layout") },
                    new StorableWindow { Running = Info("running", "r"), Saved = new OptionalWindowInfo() },
                    new StorableWindow { Running = new OptionalWindowInfo(), Saved = Info("saved", "s") }
                }
            };
            var whole = new ToolbarUpdaterTests.Fake<IWholePerWindowLayoutProvider>().Returns("GetCurrentLayout", layout);
            var request = new PerWindowLayoutRequest { WindowStateFilter = state, InnerLayoutRequestType = innerLayout };
            // With no ids, all windows are kept, as the RunningOrSaved test shows.
            request.IncludeWindowsIdsFilter.AddRange(ids.Select(id => new WindowId { Value = id }));
            return new PlexusPerWindowLayoutProvider(new Lazy<IWholePerWindowLayoutProvider>(() => whole.Object)).GetLayout(request);
        }

        /// <summary>
        /// An absent side contributes nothing, so a window with both sides reads
        /// "running:bothsaved:both".
        /// </summary>
        private static string Describe(StorableWindow w) =>
            (w.Running.Info != null ? "running:" + w.Running.Info.WindowId.Value : "") + (w.Saved.Info != null ? "saved:" + w.Saved.Info.WindowId.Value : "");

        [Fact]
        public async Task RunningOrSavedGivesEachWindowItsRunningSideIfAnyElseItsSavedOne()
        {
            var result = await Filter(WindowStateType.RunningOrSaved, IncludeInnerLayoutType.Content);

            // RunningOrSaved keeps only the running side of "both", and falls back to the saved
            // side for "saved".
            Assert.Equal(new[] { "running:both", "running:running", "saved:saved" }, result.Windows.Select(Describe));
            Assert.Equal("running layout", result.Windows[0].Running.Info.Area.TabsArea.Tabs[0].Content);
        }

        [Fact]
        public async Task OnlyRunningAndOnlySavedDropTheWindowsWithoutThatSideAndTheIdFilterKeepsTheNamedOnes()
        {
            var running = await Filter(WindowStateType.OnlyRunning, IncludeInnerLayoutType.Content);
            // The id filter keeps only "both", and OnlySaved keeps its saved side.
            var saved = await Filter(WindowStateType.OnlySaved, IncludeInnerLayoutType.Content, "both");

            Assert.Equal(new[] { "running:both", "running:running" }, running.Windows.Select(Describe));
            Assert.Equal(new[] { "saved:both" }, saved.Windows.Select(Describe));
        }

        [Fact]
        public async Task RunningAndSavedKeepsBothSidesAndTrimsTheTabsLayoutToAHashOrNothing()
        {
            var hashed = await Filter(WindowStateType.RunningAndSaved, IncludeInnerLayoutType.HashCode);
            var none = await Filter(WindowStateType.RunningAndSaved, IncludeInnerLayoutType.None);

            Assert.Equal(new[] { "running:bothsaved:both", "running:running", "saved:saved" }, hashed.Windows.Select(Describe));
            var tab = hashed.Windows[0].Running.Info.Area.TabsArea.Tabs[0];
            Assert.Equal(Tab.LayoutOneofCase.HashCode, tab.LayoutCase);
            // The hash is expected to be the bytes of the running layout string's GetHashCode,
            // computed in this same process.
            Assert.Equal(BitConverter.GetBytes("running layout".GetHashCode()), tab.HashCode.ToByteArray());
            // With None, the tab's layout case is cleared on the saved side as well.
            Assert.Equal(Tab.LayoutOneofCase.None, none.Windows[0].Saved.Info.Area.TabsArea.Tabs[0].LayoutCase);
        }
    }
}
