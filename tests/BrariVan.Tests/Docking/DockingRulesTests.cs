// Docking (060): the rules of the docking area that run without WPF. The layout model's classes
// carry WPF framework types in their interfaces (GridLength, Orientation, UIElement), which Mono
// can't load, so the rules tested here are those that stand apart from it: a tab flashes for
// attention by its window's flashing options, the view cache keys by the key object itself, and a
// tab subscription's handlers still run once Dispose has cleared its controllers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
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
    public class DockingRulesTests
    {
        private sealed class Effects : IVisualEffectsComponentController
        {
            public FlashingDescriptor FlashingDescriptor { get; set; }

            public event EventHandler<PropertyChangedEventArgs<FlashingDescriptor>> FlashingChanged
            {
                add { }
                remove { }
            }
        }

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

        private sealed class RecordingScheduler : TaskScheduler
        {
            public readonly List<Task> Tasks = new List<Task>();

            protected override void QueueTask(Task task) => TryExecuteTaskInline(task, false);

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                Tasks.Add(task);
                return TryExecuteTask(task);
            }

            protected override IEnumerable<Task> GetScheduledTasks() => Tasks;
        }

        [Fact]
        public void An_active_state_change_reaching_a_disposed_tab_subscription_runs_without_a_fault()
        {
            // The constructor needs the WPF layout model, so the subscription is taken as Dispose
            // leaves it: every controller field null.
            var scheduler = new RecordingScheduler();
            var subscription = FormatterServices.GetUninitializedObject(typeof(LayoutAnchorableComponentSubscription));
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(LayoutAnchorableComponentSubscription).GetField("_uiTaskScheduler", flags).SetValue(subscription, scheduler);
            typeof(LayoutAnchorableComponentSubscription).GetField("_flashingDeterminator", flags).SetValue(subscription, new LayoutAnchorableFlashingDeterminator());

            typeof(LayoutAnchorableComponentSubscription).GetMethod("OnComponentIsActiveChanged", flags).Invoke(subscription, new object[] { null, null });

            Assert.Null(Assert.Single(scheduler.Tasks).Exception);
        }

        [Fact]
        public void The_view_cache_finds_values_by_the_key_itself_overwrites_on_a_second_set_and_refuses_an_unknown_key()
        {
            var cache = new WeakDictionary<string, int>();
            string key = new string('a', 3), equalKey = new string('a', 3);

            cache.SetValue(key, 1);
            cache[equalKey] = 2;
            cache.SetValue(key, 3);

            Assert.Equal(3, cache[key]);
            Assert.True(cache.GetValue(equalKey, out var value) && value == 2);
            Assert.False(cache.GetValue("b", out value));
            Assert.False(cache.ContainsKey("b"));
            Assert.Throws<ArgumentException>(() => cache["b"]);
        }

        [Fact]
        public void A_tab_needs_attention_only_for_caption_flashing_and_a_timer_until_foreground_flash_stops_once_its_window_is_active()
        {
            var determinator = new LayoutAnchorableFlashingDeterminator();
            var caption = new Effects { FlashingDescriptor = new FlashingDescriptor(FlashWindowOptions.FlashCaption) };
            var captionUntilForeground = new Effects { FlashingDescriptor = new FlashingDescriptor(FlashWindowOptions.FlashCaption | FlashWindowOptions.FlashTimerOrNoForefground) };

            Assert.False(determinator.NeedsAttention(null, new Activation(false)));
            Assert.False(determinator.NeedsAttention(new Effects(), new Activation(false)));
            Assert.False(determinator.NeedsAttention(new Effects { FlashingDescriptor = new FlashingDescriptor(FlashWindowOptions.FlashTray) }, new Activation(false)));

            Assert.True(determinator.NeedsAttention(caption, null));
            Assert.True(determinator.NeedsAttention(captionUntilForeground, new Activation(false)));
            Assert.True(determinator.NeedsAttention(caption, new Activation(true)));
            Assert.False(determinator.NeedsAttention(captionUntilForeground, new Activation(true)));
        }
    }
}
