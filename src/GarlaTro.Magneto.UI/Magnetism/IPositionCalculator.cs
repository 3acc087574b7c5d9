namespace GarlaTro.Magneto.UI.Magnetism
{
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// Decides whether windows touch and how far a moved window snaps to others.
    /// </summary>
    internal interface IPositionCalculator
    {
        bool IsAdjusted(RectangleGroup source, RectangleGroup target);

        /// <summary>
        /// Corrects the move vector so the source snaps to a target; false when none is in reach.
        /// </summary>
        bool TrySnap(RectangleGroup source, IEnumerable<RectangleGroup> targets, ref Vector vector);
    }
}
