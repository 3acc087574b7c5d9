/*
 * Tests WindowsTitleRegistry, which gives each window key a title that no other running window
 * holds. CoerceAndSetRunning returns the title actually granted and records it for that key.
 * IsValid and TrySetRunning check a title against the other windows. Titles are compared ignoring
 * case and surrounding spaces, and nothing is coerced until EnableRegistry has been called.
 */
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.UI.TitleRegistry;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    /// <summary>
    /// Unique window titles: the host's windows ask the registry for their titles, and a title
    /// another window holds is numbered.
    /// </summary>
    public class WindowTitleRegistryTests
    {
        private static WindowsTitleRegistry EnabledRegistry()
        {
            var registry = new WindowsTitleRegistry();
            registry.EnableRegistry();
            return registry;
        }

        [Fact]
        public void WindowsAskingForATakenTitleAreNumberedAndAFreedNumberIsGivenAgain()
        {
            var registry = EnabledRegistry();
            UiKey first = UiKey.Create(), second = UiKey.Create(), third = UiKey.Create(), fourth = UiKey.Create();

            Assert.Equal("Layout", registry.CoerceAndSetRunning(first, "Layout"));
            Assert.Equal("Layout (2)", registry.CoerceAndSetRunning(second, "Layout"));
            // " layout " is trimmed and matches "Layout" ignoring case, so it gets the next
            // number, 3, while keeping its own lower case.
            Assert.Equal("layout (3)", registry.CoerceAndSetRunning(third, " layout "));

            registry.DeleteRunning(second);
            // Freeing the second window's title makes 2 the lowest unused number again, so it is
            // handed out instead of 4.
            Assert.Equal("Layout (2)", registry.CoerceAndSetRunning(fourth, "Layout"));
        }

        [Fact]
        public void AWindowKeepsItsOwnTitleAndAnotherWindowsTitleIsInvalidForIt()
        {
            var registry = EnabledRegistry();
            UiKey owner = UiKey.Create(), other = UiKey.Create();
            registry.CoerceAndSetRunning(owner, "Trading");

            // Asking again for its own title gives the window that title unchanged, not a numbered
            // one.
            Assert.Equal("Trading", registry.CoerceAndSetRunning(owner, "Trading"));
            Assert.True(registry.IsValid(owner, "TRADING"));
            Assert.False(registry.IsValid(other, "trading"));
            Assert.False(registry.TrySetRunning(other, "Trading"));
            // A blank title is never valid.
            Assert.False(registry.IsValid(other, "  "));
        }

        [Fact]
        public void ATitleEndingInANumberTooLongForAnIndexIsKeptWholeAndNumberedAfterIt()
        {
            var registry = EnabledRegistry();
            UiKey first = UiKey.Create(), second = UiKey.Create();

            // The test expects a trailing number this long not to be read as an index, so the
            // whole string stays as the base title and numbering starts at (2) after it.
            Assert.Equal("Rates (99999999999)", registry.CoerceAndSetRunning(first, "Rates (99999999999)"));
            Assert.Equal("Rates (99999999999) (2)", registry.CoerceAndSetRunning(second, "Rates (99999999999)"));
        }

        [Fact]
        public void ARegistryNotYetEnabledLeavesEveryTitleAsGiven()
        {
            // Without EnableRegistry, a duplicate title passes through unchanged and TrySetRunning
            // succeeds.
            var registry = new WindowsTitleRegistry();
            UiKey first = UiKey.Create(), second = UiKey.Create();

            registry.CoerceAndSetRunning(first, "Layout");
            Assert.Equal("Layout", registry.CoerceAndSetRunning(second, "Layout"));
            Assert.True(registry.TrySetRunning(second, "Layout"));
        }
    }
}
