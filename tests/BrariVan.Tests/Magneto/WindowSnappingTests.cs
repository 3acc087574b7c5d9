using System.Windows;
using GarlaTro.Magneto.UI.Magnetism;
using Xunit;

namespace BrariVan.Tests.Magneto
{
    /// <summary>
    /// Magnetism: a window dragged near another snaps to its edge and lines up with it.
    /// </summary>
    public class WindowSnappingTests
    {
        private readonly WindowPositionCalculator _calculator = new WindowPositionCalculator(10);

        [Fact]
        public void AWindowDraggedCloseSnapsBesideTheOtherWithTopsAligned()
        {
            var dragged = new RectangleGroup(new Rect(0, 0, 100, 100));
            var other = new RectangleGroup(new Rect(105, 3, 100, 100));
            var vector = new Vector();

            Assert.True(_calculator.TrySnap(dragged, new[] { other }, ref vector));

            Assert.Equal(new Vector(5, 3), vector);
            Assert.True(_calculator.IsAdjusted(new RectangleGroup(new Rect(5, 3, 100, 100)), other));
        }

        [Fact]
        public void AWindowOutOfReachOrOneThatWouldOverlapDoesNotSnap()
        {
            var dragged = new RectangleGroup(new Rect(0, 0, 100, 100));
            var vector = new Vector(1, 1);

            Assert.False(_calculator.TrySnap(dragged, new[] { new RectangleGroup(new Rect(130, 0, 100, 100)) }, ref vector));
            Assert.Equal(new Vector(1, 1), vector);

            // The group's first window is in reach, but the snap would put the dragged window
            // over the group's second one.
            var fresh = new Vector();
            var group = new RectangleGroup(new Rect(105, 0, 100, 100), new Rect(50, 50, 100, 100));
            Assert.False(_calculator.TrySnap(dragged, new[] { group }, ref fresh));
            Assert.Equal(new Vector(), fresh);
        }

        [Fact]
        public void OnlyWindowsThatTouchCountAsGrouped()
        {
            var left = new RectangleGroup(new Rect(0, 0, 100, 100));

            Assert.True(_calculator.IsAdjusted(left, new RectangleGroup(new Rect(100, 20, 50, 50))));
            Assert.False(_calculator.IsAdjusted(left, new RectangleGroup(new Rect(101, 20, 50, 50))));
        }
    }
}
