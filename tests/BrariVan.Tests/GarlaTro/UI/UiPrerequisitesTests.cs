using System;
using System.Threading.Tasks;
using BrariVan.Controls.ThemeSupport;
using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Themes;
using Xunit;

namespace BrariVan.Tests.GarlaTro.UI
{
    /// <summary>
    /// The UI's well-known prerequisites that modules supply several times (or not at all), read
    /// the way the UI core reads them.
    /// </summary>
    public class UiPrerequisitesTests
    {
        private sealed class Handler : IThemeLoadHandler
        {
            public Task HandleAsync(InstalledTheme theme) => Task.FromResult(0);
        }

        private sealed class ThemeHandlersModule : BaseRegistrationMetadataProvider
        {
            public static readonly Handler First = new Handler();
            public static readonly Handler Second = new Handler();

            protected override void Initialize()
            {
                RegisterSingleton<IThemeLoadHandler>(() => First).Handles(WellKnownUiPrerequisites.ThemeHandler);
                RegisterSingleton<IThemeLoadHandler>(() => Second).Handles(WellKnownUiPrerequisites.ThemeHandler);
            }
        }

        [Fact]
        public void SeveralModules_SupplyThemeHandlers_AndAnUnsuppliedLayoutSourceReadsAsNone()
        {
            var strategy = new ApplicationStartTests.RecordingStrategy();
            var repository = ApplicationStartTests.Start(strategy, null, new ThemeHandlersModule());

            var handlers = repository.GetValue(WellKnownUiPrerequisites.ThemeHandler.ToMultipleByOr());
            var layoutSources = repository.GetValue(WellKnownUiPrerequisites.ComponentLayoutSource.ToMultiple());

            Assert.Equal(new IThemeLoadHandler[] { ThemeHandlersModule.First, ThemeHandlersModule.Second }, handlers);
            Assert.Empty(layoutSources);
            Assert.Empty(strategy.Errors);
        }

        [Fact]
        public void OnlyPrerequisitesDeclaredMultiple_CanBeReadAsMultiple()
        {
            Assert.NotNull(WellKnownUiPrerequisites.UiBuidling.ToMultiple());
            Assert.NotNull(WellKnownUiPrerequisites.LayoutStoragePlugins.ToMultiple());
            Assert.ThrowsAny<ArgumentException>(() => WellKnownUiPrerequisites.LayoutStorage.ToMultiple());
        }
    }
}
