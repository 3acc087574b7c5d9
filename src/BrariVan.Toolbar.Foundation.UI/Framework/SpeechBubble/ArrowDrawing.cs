namespace BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble
{
    using System;

    /// <summary>
    /// Arrow geometry in the same units as the popup and target sizes. The straight and diagonal
    /// arrows are sized independently.
    /// </summary>
    internal class ArrowDrawing
    {
      internal double Length { get; set; }
      internal double Thickness { get; set; }
      internal double OffsetNearTheCorner { get; set; }
      internal double OffsetToPopupCenter { get; set; }
      internal double DiagonalArrowLength { get; set; }
      internal double DiagonalArrowThickness { get; set; }

      /// <summary>
      /// The part of the arrow left over after OffsetToPopupCenter. Example: Length 20, offset 8,
      /// so 12.
      /// </summary>
      internal double VisibleLength { get { return Length - OffsetToPopupCenter; } }

      /// <summary>
      /// Example: thickness 10, length 10. Half is 5, atan(2) is 63.43°, angle A is 71.57°, and hyp
      /// is 11.18, so the height is 11.18 × 0.949 = 10.61.
      /// </summary>
      internal double ActualDiagonalArrowHeight
      {
        get
        {
          // If DiagonalArrowThickness is 0, no diagonal arrows are used
          if (Math.Abs(DiagonalArrowThickness) < 1e-10)
          {
            return 0;
          }

          // Calculate angle A (the angle between the flat end of the arrow and arrow's edge)
          var halfDiagonalArrowThickness = DiagonalArrowThickness / 2;
          var angleBetweenRightSideAndArrowsEdge = Math.Atan(DiagonalArrowLength / halfDiagonalArrowThickness);
          var angleA = Math.PI - (angleBetweenRightSideAndArrowsEdge + ToRadians(45));

          // Based on angle A, calculate distance from the arrow's corner to edge forming angle B
          var hyp = Math.Sqrt((halfDiagonalArrowThickness * halfDiagonalArrowThickness) + (DiagonalArrowLength * DiagonalArrowLength));
          var distanceNearArrowsCorner = Math.Sin(angleA) * hyp;
          return distanceNearArrowsCorner;
        }
      }

      /// <summary>
      /// Example: thickness 10, length 10. This gives 11.18 × cos 71.57° = 3.54, plus 10/√2 = 7.07,
      /// so 10.61, which equals the height at this 45° angle.
      /// </summary>
      internal double ActualDiagonalArrowWidth
      {
        get
        {
          // If DiagonalArrowThickness is 0, no diagonal arrows are used
          if (Math.Abs(DiagonalArrowThickness) < 1e-10)
          {
            return 0;
          }

          // Calculate angle A (the angle between the flat end of the arrow and arrow's edge)
          var halfDiagonalArrowThickness = DiagonalArrowThickness / 2;
          var angleBetweenRightSideAndArrowsEdge = Math.Atan(DiagonalArrowLength / halfDiagonalArrowThickness);
          var angleA = Math.PI - (angleBetweenRightSideAndArrowsEdge + ToRadians(45));

          // Based on angle A, calculate distance from the arrow's corner to edge forming angle B
          var hyp = Math.Sqrt((halfDiagonalArrowThickness * halfDiagonalArrowThickness) + (DiagonalArrowLength * DiagonalArrowLength));
          var distanceNearArrowsCorner = Math.Cos(angleA) * hyp;

          // Consider a triangle, with hypotenuse are defined by angle C of 45 degrees and angleA
          // The ratio between the triangle's side is the tangent of the angle (tan = side/adjacent)
          // tan 45 = 1, therefore the side and the adjacent are equal
          // The adjacent can be calculated by dividing the hypotenuse (the flat side of the arrow / 2) by the hypotenuse
          // This can be written as 1:sqrt(2) with side:hyp
          // Therefore t = sqrt(2)/2 * thickness gives the distance from the flat edge of the diagonal arrow to angle B
          var arrowSideLocation = DiagonalArrowThickness / Math.Sqrt(2);

          // The actual arrow width is the two length addended
          var actualArrowWidthFromRightAngleToArrowsCorner = distanceNearArrowsCorner + arrowSideLocation;

          return actualArrowWidthFromRightAngleToArrowsCorner;
        }
      }

      /// <summary>
      /// The leg of a right isosceles triangle whose hypotenuse is the thickness. Example:
      /// thickness 10 gives 7.07.
      /// </summary>
      internal double DiagonalArrowOffset { get { return DiagonalArrowThickness / Math.Sqrt(2); } }

      /// <summary>
      /// Example: 10.61 - 7.07 = 3.54. This is the diagonal arrow's vertical reach beyond the
      /// popup.
      /// </summary>
      internal double DiagonalArrowVisibleHeight { get { return ActualDiagonalArrowHeight - DiagonalArrowOffset; } }

      internal double DiagonalArrowVisibleWidth { get { return ActualDiagonalArrowWidth - DiagonalArrowOffset; } }

      #region Private methods/helpers
      private static double ToRadians(int degrees)
      {
        // Atan(1) × 4 equals π. Example: 45 degrees gives 0.785 radians.
        return Math.Atan(1) * 4 * degrees / 180d;
      }
      #endregion
    }
}
