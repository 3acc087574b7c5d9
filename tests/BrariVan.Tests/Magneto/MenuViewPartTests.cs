/*
 * Builds menu trees from MenuViewPart nodes over a minimal IViewPart. It checks that InsertItem,
 * RemoveItem and ReplaceItem each return a new node whose children are sorted by Order, while the
 * receiver keeps its own children. The last test works one level up: MenuViewPartControllerFactory
 * wraps a root part in a controller, and elements inserted, retitled or removed through it rebuild
 * the tree. Each rebuild is reported as one Replace on the change tracker, which RecordingMenu
 * records after running every synchronized action at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Magneto.UI.Menu.MenuViewPart;
using GarlaTro.Magneto.UI.Menu.Models;
using GarlaTro.UI.Contracts.Modularity.Controllers.Menu;
using GarlaTro.UI.Modularity.ViewParts;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    /// <summary>
    /// A tab's menu is kept as an immutable tree of menu view parts: each change gives a new node
    /// whose children stay sorted by their order.
    /// </summary>
    public class MenuViewPartTests
    {
        /// <summary>
        /// Carries only a key and an order; owning component, component and items are empty, so a
        /// node's position comes from its Order alone.
        /// </summary>
        private sealed class Part : IViewPart
        {
            public Part(string key, long order)
            {
                Key = UiKey.Create(key);
                Order = order;
            }

            public UiKey Key { get; }
            public IUiComponent OwningComponent => null;
            public IUiComponent Component => null;
            public IEnumerable<IViewPart> Items => Enumerable.Empty<IViewPart>();
            public long Order { get; }
        }

        private static IMenuViewPart Node(string key, long order, params IMenuViewPart[] items)
            => new MenuViewPart(new Part(key, order), null, items);

        /// <summary>
        /// Reads the children's keys in their current order, which is what the ordering assertions
        /// compare.
        /// </summary>
        private static string[] Keys(IMenuViewPart part) => part.Items.Select(i => i.Key.ToString()).ToArray();

        [Fact]
        public void Inserted_items_take_their_place_by_order_and_the_old_node_is_left_as_it_was()
        {
            var root = Node("root", 0, Node("a", 10), Node("c", 30));

            var withB = root.InsertItem(Node("b", 20));
            // Order 5 lands before a (10) and order 99 after c (30), so insertion goes by order
            // rather than at either end.
            var withFirst = withB.InsertItem(Node("first", 5)).InsertItem(Node("last", 99));

            Assert.Equal(new[] { "a", "c" }, Keys(root));
            Assert.Equal(new[] { "a", "b", "c" }, Keys(withB));
            Assert.Equal(new[] { "first", "a", "b", "c", "last" }, Keys(withFirst));
            // The root's key carries over into every new node.
            Assert.Equal(root.Key, withFirst.Key);
        }

        [Fact]
        public void Removing_and_replacing_children_give_new_nodes_and_report_what_is_missing()
        {
            var b = Node("b", 20);
            var root = Node("root", 0, Node("a", 10), b, Node("c", 30));

            // The out index is the child's position before removal: a at 0, and c at 2 in a, b, c.
            Assert.True(root.RemoveItem(UiKey.Create("a"), out var withoutA, out var indexOfA));
            Assert.Equal(0, indexOfA);
            Assert.Equal(new[] { "b", "c" }, Keys(withoutA));
            Assert.True(root.RemoveItem(UiKey.Create("c"), out var withoutC, out var indexOfC));
            Assert.Equal(2, indexOfC);
            Assert.Equal(new[] { "a", "b" }, Keys(withoutC));

            // A missing key gives false, a null node and index -1.
            Assert.False(root.RemoveItem(UiKey.Create("nothing"), out var unchanged, out var noIndex));
            Assert.Null(unchanged);
            Assert.Equal(-1, noIndex);

            // The replacement takes the replaced child's position; b2 shares b's order 20.
            var replaced = root.ReplaceItem(b, Node("b2", 20));
            Assert.Equal(new[] { "a", "b2", "c" }, Keys(replaced));
            // Matching on key and order is not enough: a new node with b's key and order is not
            // the held child, so ReplaceItem throws.
            Assert.Throws<InvalidOperationException>(() => root.ReplaceItem(Node("b", 20), Node("b3", 20)));
        }
    
        private sealed class RecordingMenu : IMagnetoComponentMenuInstanceContext, IMagnetoMenuModelChangeTracker
        {
            public readonly List<(IMenuViewPartController owner, IMenuViewPart previous, IMenuViewPart next)> Changes =
                new List<(IMenuViewPartController, IMenuViewPart, IMenuViewPart)>();

            public IUiComponent OwningComponent => null;

            /// <summary>
            /// Runs each change at once on the calling thread with this object as tracker, so every
            /// Replace lands in Changes before the call returns.
            /// </summary>
            public void Synchronized(Action<IMagnetoMenuModelChangeTracker> changeAction) => changeAction(this);

            public T Synchronized<T>(Func<IMagnetoMenuModelChangeTracker, T> changeAction) => changeAction(this);

            public void Replace(IMenuViewPartController partOwner, IMenuViewPart previous, IMenuViewPart next)
                => Changes.Add((partOwner, previous, next));
        }

        [Fact]
        public void Elements_added_to_a_menu_by_code_join_its_tree_in_order_and_each_change_reaches_the_tracker()
        {
            var menu = new RecordingMenu();
            var rootPart = new MenuViewPart(new SubMenuElementDescriptor { Key = UiKey.Create("root") }, null,
                new SubMenuItemModel(new SubMenuElementDescriptor()), new IMenuViewPart[0]);
            var root = new MenuViewPartControllerFactory().Build(menu, rootPart);

            var save = root.Children.Insert(new CommandMenuElementDescriptor { Key = UiKey.Create("save"), Title = "Save", Order = 20 });
            root.Children.Insert(new CommandMenuElementDescriptor { Key = UiKey.Create("open"), Title = "Open", Order = 10 });
            var tools = root.Children.Insert(new SubMenuElementDescriptor { Key = UiKey.Create("tools"), Title = "Tools", Order = 30 });

            // Open was inserted second but has order 10, so it comes before save (20): the
            // controller's children follow order too.
            Assert.Equal(new[] { "open", "save", "tools" }, root.Children.Select(c => c.Key.ToString()).ToArray());
            Assert.Equal(3, menu.Changes.Count);
            Assert.All(menu.Changes, c => Assert.Same(root, c.owner));
            // The first change starts from the part the root was built on, and the third ends at
            // the part the root now holds.
            Assert.Same(rootPart, menu.Changes[0].previous);
            Assert.Same(((IMenuViewPartController)root).Part, menu.Changes[2].next);
            Assert.IsAssignableFrom<ISubMenuElement>(tools);

            save.Title = "Save all";
            Assert.Equal("Save all", save.Title);
            // Retitling a child is the fourth change and is reported with that child's controller
            // as owner.
            Assert.Same(save, menu.Changes[3].owner);

            Assert.True(root.Children.Remove(UiKey.Create("open")));
            // Removing a key that is already gone returns false and records no change. That is why
            // the count is five: three inserts, one retitle and one removal.
            Assert.False(root.Children.Remove(UiKey.Create("open")));
            Assert.Equal(new[] { "save", "tools" }, root.Children.Select(c => c.Key.ToString()).ToArray());
            Assert.Equal(5, menu.Changes.Count);
        }
    }
}
