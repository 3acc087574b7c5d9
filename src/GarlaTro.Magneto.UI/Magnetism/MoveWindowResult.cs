/*
 * Immutable pair that reports whether a move was adjusted and gives the resulting point.
 */
using System.Windows;

namespace GarlaTro.Magneto.UI.Magnetism
{
    internal struct MoveWindowResult
    {
        /// <summary>
        /// Holds the same values as default(MoveWindowResult): not adjusted, with the point at (0,
        /// 0).
        /// </summary>
        public static readonly MoveWindowResult Empty = new MoveWindowResult(false, new Point(0, 0));
        private readonly bool _positionAdjusted;
        private readonly Point _point;


        public MoveWindowResult(bool positionAdjusted, Point point)
        {
            _positionAdjusted = positionAdjusted;
            _point = point;
        }


        public bool PositionAdjusted
        {
            get { return _positionAdjusted; }
        }

        public Point Point
        {
            get { return _point; }
        }
    }
}
