using System.Linq;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.UI.Dialogs.LayoutSelection;
using BrariVan.Toolbar.Foundation.UI.IconService;
using BrariVan.Tests.Foundation;
using Xunit;

namespace BrariVan.Tests.FoundationUI
{
    // The lists of the layout selection and history dialogs, as their factory builds them: the
    // running windows on the left, the saved layouts on the right with the suggested one selected
    // and one selection at a time. (A window's layout and an app row's icon are WPF types: the
    // application groups are followed through the code.)
    public class LayoutAppsListTests
    {
        private static LayoutAppsListViewModelFactory Factory() =>
            new LayoutAppsListViewModelFactory(new ToolbarUpdaterTests.Fake<IAppsCache>().Returns("AllApps", new IToolbarApp[0]).Object,
                () => new ToolbarUpdaterTests.Fake<IIconService>().Object);

        private static readonly UiKey Work = UiKey.Create("work");
        private static readonly UiKey Trading = UiKey.Create("trading");

        [Fact]
        public void The_suggested_layout_is_selected_and_selecting_another_moves_the_selection()
        {
            var list = Factory().CreateListOfLayouts("Current", new[] { new LayoutDto(Work, "Work"), new LayoutDto(Trading, "Trading") },
                new WindowLayoutItem[0], Trading);

            var layouts = list.RightColumnAppsGroup.ToArray();
            Assert.Equal(new[] { "Work", "Trading" }, layouts.Select(l => l.LayoutName));
            Assert.Equal(new[] { false, true }, layouts.Select(l => l.IsSelected));

            layouts[0].SelectCommand.Execute(null);
            Assert.Equal(new[] { true, false }, layouts.Select(l => l.IsSelected));

            Assert.Equal("2 layouts", list.RightColumnWindowsCountText);
            Assert.False(list.ShowEmptyRightLayoutLabel);
            Assert.Equal("0 windows", list.LeftColumnWindowsCountText);
            Assert.True(list.ShowEmptyLeftLayoutLabel);
        }
    }
}
