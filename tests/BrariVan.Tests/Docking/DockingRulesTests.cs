// Docking (060): the rules of the docking area that run without WPF. The layout model's classes
// carry WPF framework types in their interfaces (GridLength, Orientation, UIElement), which Mono
// can't load, so the rules tested here are those that stand apart from it: a tab flashes for
// attention by its window's flashing options, and the view cache keys by the key object itself.
using System;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.WinAPI;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Docking;
using Xunit;

namespace BrariVan.Tests.Docking
{
    /// <summary>
    /// The nested controllers implement only what the rules read: a flashing descriptor and an
    /// IsActive flag. Their events accept handlers and drop them, so no change is ever raised.
    /// </summary>
    public class DockingRulesTests
    {
        /// <summary>
        /// FlashingDescriptor is settable so each case can give its own options; an Effects created
        /// without one leaves the property at its default.
        /// </summary>
        private sealed class Effects : IVisualEffectsComponentController
        {
            public FlashingDescriptor FlashingDescriptor { get; set; }

            public event EventHandler<PropertyChangedEventArgs<FlashingDescriptor>> FlashingChanged
            {
                add { }
                remove { }
            }
        }

        /// <summary>
        /// IsActive is fixed at construction; every other member returns a constant, and each key
        /// property call creates a new UiKey.
        /// </summary>
        private sealed class Activation : IActivationController
        {
            public Activation(bool isActive)
            {
                IsActive = isActive;
            }

            public bool IsActive { get; }

            public event EventHandler Destroyed
            {
                add { }
                remove { }
            }

            public event EventHandler<PropertyChangedEventArgs<UiKey>> RegionKeyChanged
            {
                add { }
                remove { }
            }

            public event EventHandler<PropertyChangedEventArgs<bool>> IsActiveChanged
            {
                add { }
                remove { }
            }

            public bool IsDestroyed => false;

            public UiKey ComponentKey => UiKey.Create();

            public UiKey RegionKey => UiKey.Create();

            public bool Activate() => true;

            public bool BringToFront() => true;

            public bool ShowInactive() => true;
        }

        [Fact]
        public void The_view_cache_finds_values_by_the_key_itself_overwrites_on_a_second_set_and_refuses_an_unknown_key()
        {
            var cache = new WeakDictionary<string, int>();
            // Built with new string, the two keys are separate instances with equal contents, so
            // the test can tell lookup by reference apart from lookup by equality.
            string key = new string('a', 3), equalKey = new string('a', 3);

            cache.SetValue(key, 1);
            // Setting through the indexer with the equal but separate key adds a second entry
            // instead of overwriting key's value; equalKey later reads 2 while key reads 3.
            cache[equalKey] = 2;
            // A second SetValue on the same instance overwrites 1 with 3.
            cache.SetValue(key, 3);

            Assert.Equal(3, cache[key]);
            Assert.True(cache.GetValue(equalKey, out var value) && value == 2);
            // An unknown key makes GetValue return false rather than throw.
            Assert.False(cache.GetValue("b", out value));
            Assert.False(cache.ContainsKey("b"));
            // Reading an unknown key through the indexer throws ArgumentException, unlike
            // GetValue.
            Assert.Throws<ArgumentException>(() => cache["b"]);
        }

        [Fact]
        public void A_tab_needs_attention_only_for_caption_flashing_and_a_timer_until_foreground_flash_stops_once_its_window_is_active()
        {
            var determinator = new LayoutAnchorableFlashingDeterminator();
            var caption = new Effects { FlashingDescriptor = new FlashingDescriptor(FlashWindowOptions.FlashCaption) };
            var captionUntilForeground = new Effects { FlashingDescriptor = new FlashingDescriptor(FlashWindowOptions.FlashCaption | FlashWindowOptions.FlashTimerOrNoForefground) };

            // With no effects controller, nothing needs attention.
            Assert.False(determinator.NeedsAttention(null, new Activation(false)));
            Assert.False(determinator.NeedsAttention(new Effects(), new Activation(false)));
            // Tray-only flashing does not count as needing attention.
            Assert.False(determinator.NeedsAttention(new Effects { FlashingDescriptor = new FlashingDescriptor(FlashWindowOptions.FlashTray) }, new Activation(false)));

            // Caption flashing needs attention even without an activation controller.
            Assert.True(determinator.NeedsAttention(caption, null));
            Assert.True(determinator.NeedsAttention(captionUntilForeground, new Activation(false)));
            // Plain caption flashing still needs attention while the window is active.
            Assert.True(determinator.NeedsAttention(caption, new Activation(true)));
            // Adding FlashTimerOrNoForefground makes attention stop once the window is active.
            Assert.False(determinator.NeedsAttention(captionUntilForeground, new Activation(true)));
        }
    }
}
