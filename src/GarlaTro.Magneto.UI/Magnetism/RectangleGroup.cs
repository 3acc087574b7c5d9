/*
 * Value type wrapping a sequence of rectangles; two groups are compared element by element, in
 * order.
 */
using BrariVan.Common;
using BrariVan.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace GarlaTro.Magneto.UI.Magnetism
{
    internal struct RectangleGroup : IEquatable<RectangleGroup>
    {
        /// <summary>
        /// The sequence is stored as given, without copying, so a lazy sequence is enumerated again
        /// on every access to Rectangles.
        /// </summary>
        private readonly IEnumerable<Rect> _rectangles;


        public RectangleGroup(params Rect[] rectangles) :
            this((IEnumerable<Rect>)rectangles)
        { }


        public RectangleGroup(IEnumerable<Rect> rectangles)
        {
            Guard.ArgumentIsNotNull(rectangles, "rectangles");

            _rectangles = rectangles;
        }


        public IEnumerable<Rect> Rectangles
        {
            // A default-constructed struct has a null field. Returning an empty sequence makes it
            // behave like, and compare equal to, a group built with no rectangles.
            get { return _rectangles ?? Enumerable.Empty<Rect>(); }
        }


        #region Object overrides

        public override Boolean Equals(Object obj)
        {
            return (obj is RectangleGroup) && (Equals((RectangleGroup)obj));
        }

        #endregion

        #region IEquatable<RectangleGroup> implementation

        public Boolean Equals(RectangleGroup other)
        {
            // Order matters here: two groups holding the same rectangles in different orders are
            // not equal.
            return Rectangles.SequenceEqual(other.Rectangles);
        }

        #endregion


        public override Int32 GetHashCode()
        {
            return HashCodeHelper.GetHashCode(Rectangles);
        }


        public override String ToString()
        {
            // Two rectangles r1 and r2 format as [[r1], [r2]], and an empty group gives [[]].
            return String.Format("[[{0}]]", String.Join("], [", Rectangles));
        }
    }
}
