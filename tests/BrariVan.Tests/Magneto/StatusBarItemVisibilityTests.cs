/*
 * Checks that the decorated visibility shows the item only while its own part, its availability
 * and its latest permission value all say yes, and that IsVisibleChanged fires once per real
 * change. xUnit builds a new instance for each fact, so every test starts with fresh parts. The
 * constructor wires the decorator and records each change as "old>new" in _changes.
 */
using System.Collections.Generic;
using System.Reactive.Subjects;
using GarlaTro.UI.Modularity.ComponentFactories;
using GarlaTro.UI.Modularity.ComponentParts;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    /// <summary>
    /// A status bar item's visibility, as its factory builds it: the item's own visibility part
    /// decorated with its availability and its observable permission.
    /// </summary>
    public class StatusBarItemVisibilityTests
    {
        private readonly VisibilityComponentPart _own = new VisibilityComponentPart();
        private readonly Availability _availability = new Availability(true);
        /// <summary>
        /// A Subject holds no initial value, so the permission is unknown until the first OnNext,
        /// which is why the item starts hidden.
        /// </summary>
        private readonly Subject<bool> _permission = new Subject<bool>();
        private readonly List<string> _changes = new List<string>();
        private readonly PermissionVisibilityComponentPartDecorator _item;

        public StatusBarItemVisibilityTests()
        {
            _item = new PermissionVisibilityComponentPartDecorator(_own, ComponentPartsHelper.Combine(_availability, _permission));
            _item.IsVisibleChanged += (s, e) => _changes.Add(e.OldValue + ">" + e.NewValue);
        }

        [Fact]
        public void TheItemShowsOnlyWhileItIsVisibleAvailableAndPermittedAndTellsEachChangeOnce()
        {
            // Hidden until the permission is known.
            Assert.False(_item.IsVisible);

            _permission.OnNext(true);
            Assert.True(_item.IsVisible);

            _availability.Available = false;
            Assert.False(_item.IsVisible);
            _own.Hide();
            _availability.Available = true;
            // Restoring availability alone is not enough, because the own part is now hidden; the
            // value stays false, so no event is recorded.
            Assert.False(_item.IsVisible);

            _own.Show();
            Assert.True(_item.IsVisible);
            // A repeated true permission leaves the value as it is and adds no event.
            _permission.OnNext(true);

            _permission.OnNext(false);
            Assert.False(_item.IsVisible);

            // Trace: permission true gives False>True, losing availability gives True>False, Show
            // after availability is back gives False>True, and permission false gives True>False.
            Assert.Equal(new[] { "False>True", "True>False", "False>True", "True>False" }, _changes);
        }

        [Fact]
        public void ADisposedItemNoLongerFollowsItsPermission()
        {
            _permission.OnNext(true);
            // After Dispose, neither the later permission value nor the own part's Hide may reach
            // the item.
            _item.Dispose();

            _permission.OnNext(false);
            _own.Hide();

            // The last value before Dispose sticks, and only the first change was recorded.
            Assert.True(_item.IsVisible);
            Assert.Equal(new[] { "False>True" }, _changes);
        }
    }
}
