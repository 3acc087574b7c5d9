/*
 * Computes how far a group of window rectangles must shift to snap against other groups, and
 * checks whether a group already touches another. Two Calculator instances share one algorithm and
 * differ only in tolerance: the snapper accepts shifts up to snapDistance, while the adjuster
 * accepts only shifts at or near zero. For every source/target rectangle pair a Calculator tries
 * edge-to-edge snapping and then edge alignment, keeping per axis the candidate with the smallest
 * magnitude. It commits the vector only if the shifted source overlaps no target. TrySnap folds
 * every target group into one shared vector.
 */
using System.Windows;
using BrariVan.Common;

namespace GarlaTro.Magneto.UI.Magnetism
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using BrariVan.Common.Extensions;
    using X = System.Double;

    /// <summary>
    /// Calculates shift vector for a source windows rectangle set,
    /// that should ensure snapping of the specified source windows rectangle set to 
    /// the specified target rectangle set after the shifting.
    /// </summary>
    internal sealed class WindowPositionCalculator : IPositionCalculator
    {
        public WindowPositionCalculator(int snapDistance)
        {
            Guard.ArgumentSatisfies(snapDistance > 0, "snapDistance");

            _snapper = new Calculator(snapDistance);
            // double.Epsilon makes the adjuster accept only shifts that are zero or close to it by
            // IsCloseTo, so it reports rectangles that already touch.
            _adjuster = new Calculator(double.Epsilon);
        }
                
        #region IPositionCalculator Members

        public bool IsAdjusted(RectangleGroup source, RectangleGroup target)
        {
            Vector vector;
            // Starts from a zero vector and discards it afterwards; only the yes/no answer is
            // used.
            vector = new Vector();
            return _adjuster.Execute(source.Rectangles, target.Rectangles, ref vector);
        }

        public bool TrySnap(RectangleGroup source, IEnumerable<RectangleGroup> targets, ref Vector vector)
        {
            Guard.ArgumentIsNotNull(targets, "targets");
            // variable updated on each iteration
            bool isSnapped = false;
            foreach (RectangleGroup target in targets)
            {
                // |= keeps visiting every target, and each Execute starts from the vector left by
                // the previous one, so a later target replaces a component only with a smaller
                // shift or when that component is still exactly zero.
                isSnapped |= _snapper.Execute(source.Rectangles, target.Rectangles, ref vector);
            }
            return isSnapped;
        }

        #endregion

        private readonly Calculator _snapper;
        private readonly Calculator _adjuster;

        private struct Calculator
        {
            private readonly X _delta;

            public Calculator(X delta)
            {
                _delta = delta;
            }

            public bool Execute(IEnumerable<Rect> source, IEnumerable<Rect> target, ref Vector vector)
            {
                bool result = false;
                // Candidates accumulate in a copy, so the caller's vector stays untouched unless
                // the whole result is accepted.
                Vector newVector = vector;
                foreach (Rect sourceRect in source)
                {
                    foreach (Rect targetRect in target)
                    {
                        // The non-short-circuit | runs all three checks for each pair, and the
                        // adjust steps see the components TrySnap just chose.
                        if (TrySnap(sourceRect, targetRect, ref newVector) |
                            TryAdjustVertically(sourceRect, targetRect, ref newVector) |
                            TryAdjustHorizontally(sourceRect, targetRect, ref newVector))
                        {
                            result = true;
                        }
                    }
                }

                // A candidate that makes any shifted source rectangle overlap any target is
                // rejected as a whole.
                if (result && !Intersects(source, target, newVector))
                {
                    vector = newVector;
                    return true;
                }

                return false;
            }

            //////////////////////////////////////////////////////////////
            // 
            // Checks whether source is intersects with target.
            // https://en.wikipedia.org/wiki/Intersection_(Euclidean_geometry)
            // 
            //////////////////////////////////////////////////////////////
            private static bool Intersects(IEnumerable<Rect> source, IEnumerable<Rect> target, Vector vector)
            {
                foreach (Rect sourceRect in source)
                {
                    Rect offsettedRect = sourceRect;
                    offsettedRect.Offset(vector.X, vector.Y);
                    foreach (Rect targetRect in target)
                    {
                        // Edges that only touch, within IsCloseTo, do not count as overlap, so
                        // side-by-side windows pass.
                        if (!LessOrEqual(offsettedRect.Right, targetRect.Left) &&
                            !LessOrEqual(offsettedRect.Bottom, targetRect.Top) &&
                            !LessOrEqual(targetRect.Right, offsettedRect.Left) &&
                            !LessOrEqual(targetRect.Bottom, offsettedRect.Top))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            private static bool Intersects(X x1, X y1, X x2, X y2)
            {
                // True when the closed intervals [x1,y1] and [x2,y2] overlap, touching ends
                // included; e.g. [0,50] and [50,80] overlap at 50.
                return (LessOrEqual(x2, x1) && LessOrEqual(x1, y2)) || (LessOrEqual(x1, x2) && LessOrEqual(x2, y1));
            }

            private static bool LessOrEqual(X x1, X x2)
            {
                // Implementation of <= for double with accuracy
                return x1 < x2 || x1.IsCloseTo(x2);
            }

            private static bool IsDeltaEmpty(X delta)
            {
                return delta == 0;
            }

            private static bool IsDeltaCloser(X oldDelta, X newDelta)
            {
                // A component that is exactly zero counts as not yet chosen, so any in-range
                // candidate replaces it; otherwise the new candidate must be strictly smaller in
                // magnitude.
                return IsDeltaEmpty(oldDelta) || Math.Abs(oldDelta) > Math.Abs(newDelta);
            }

            private bool TrySnap(Rect sourceRect, Rect targetRect, ref Vector vector)
            {
                // Try snap horizontally
                bool result = false;
                // Side-by-side snapping needs the vertical extents to overlap. Example with
                // snapDistance 10: source Left 105, Right 155, Top 0, Bottom 50 and target Left 0,
                // Right 100, Top 20, Bottom 80. Here [0,50] and [20,80] overlap and delta = 100 -
                // 105 = -5, which lies within ±10, so X becomes -5 and the source's left edge
                // meets the target's right edge.
                bool freeIntervalOnVerticalLine = Intersects(sourceRect.Top, sourceRect.Bottom, targetRect.Top, targetRect.Bottom);
                X delta = targetRect.Right - sourceRect.Left;
                X delta1 = targetRect.Left - sourceRect.Right;
                // Snapping to the target's right side is tried first, and the left side only when
                // that fails.
                if (freeIntervalOnVerticalLine && IsDeltaCloser(vector.X, delta) && IsInDelta(delta))
                {
                    vector = new Vector(delta, vector.Y);
                    result = true;
                }
                else if (freeIntervalOnVerticalLine && IsDeltaCloser(vector.X, delta1) && IsInDelta(delta1))
                {
                    vector = new Vector(delta1, vector.Y);
                    result = true;
                }

                // Try snap vertically
                bool freeIntervalOnHorizontalLine = Intersects(sourceRect.Left, sourceRect.Right, targetRect.Left, targetRect.Right);
                X delta2 = targetRect.Bottom - sourceRect.Top;
                X delta3 = targetRect.Top - sourceRect.Bottom;
                if (freeIntervalOnHorizontalLine && IsDeltaCloser(vector.Y, delta2) && IsInDelta(delta2))
                {
                    vector = new Vector(vector.X, delta2);
                    result = true;
                }
                else if (freeIntervalOnHorizontalLine && IsDeltaCloser(vector.Y, delta3) && IsInDelta(delta3))
                {
                    vector = new Vector(vector.X, delta3);
                    result = true;
                }

                return result;
            }

            private bool TryAdjustVertically(Rect sourceRect, Rect targetRect, ref Vector vector)
            {
                // Applies the X shift already chosen, so alignment happens only once the
                // rectangles sit side by side.
                Rect offsettedRect = new Rect(sourceRect.Left + vector.X, sourceRect.Top, sourceRect.Width, sourceRect.Height);
                if (!offsettedRect.Left.IsCloseTo(targetRect.Right) &&
                    !offsettedRect.Right.IsCloseTo(targetRect.Left))
                {
                    return false;
                }

                bool result = false;
                // Top alignment is tried, then bottom; the bottom delta replaces the top one only
                // if it is closer.
                X delta = targetRect.Top - offsettedRect.Top;
                if (IsDeltaCloser(vector.Y, delta) && IsInDelta(delta))
                {
                    vector = new Vector(vector.X, delta);
                    result = true;
                }

                X delta2 = targetRect.Bottom - offsettedRect.Bottom;
                if (IsDeltaCloser(vector.Y, delta2) && IsInDelta(delta2))
                {
                    vector = new Vector(vector.X, delta2);
                    result = true;
                }

                return result; 
            }

            private bool TryAdjustHorizontally(Rect sourceRect, Rect targetRect, ref Vector vector)
            {
                // Mirror of the vertical case: with the Y shift applied, the rectangles must be
                // stacked edge to edge before their left or right edges are aligned.
                Rect offsettedRect = new Rect(sourceRect.Left, sourceRect.Top + vector.Y, sourceRect.Width, sourceRect.Height);
                if (!offsettedRect.Top.IsCloseTo(targetRect.Bottom) &&
                    !offsettedRect.Bottom.IsCloseTo(targetRect.Top))
                {
                    return false;
                }

                bool result = false;
                X delta = targetRect.Left - offsettedRect.Left;
                if (IsDeltaCloser(vector.X, delta) && IsInDelta(delta))
                {
                    vector = new Vector(delta, vector.Y);
                    result = true;
                }

                X delta2 = targetRect.Right - offsettedRect.Right;
                if (IsDeltaCloser(vector.X, delta2) && IsInDelta(delta2))
                {
                    vector = new Vector(delta2, vector.Y);
                    result = true;                    
                }
                return result;
            }

            private bool IsInDelta(X value)
            {
                // Closed range [-_delta, _delta], with IsCloseTo tolerance at both ends.
                return LessOrEqual(value, _delta) && LessOrEqual(-_delta, value);
            }
        }
    }
}
