/*
 * Extension and factory helpers that build frozen WPF geometries for chrome drawing. They make
 * rounded rectangles with a separate radius for each side of each corner, copies shifted by a
 * vector or by an angle and distance, and shadow or glow shapes made by excluding one geometry
 * from another. Shadows come from CreateOffsetGeometry followed by Exclude, the inner glow from
 * CreateRoundRectangle followed by Exclude, and DrawGeometry paints any result with an optional
 * opacity layer. The shadow and glow builders return null when there is nothing to draw.
 */
using System;
using System.Windows;
using System.Windows.Media;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.UI.Drawing;

namespace BrariVan.Controls.Decorators
{
        internal static class Geometries
        {
                #region draw

                /// <summary>
                /// Fills the geometry with no outline; a null geometry or brush draws nothing. An
                /// opacity layer is pushed only when the opacity is not close to 1, and the
                /// matching Pop keeps the context's push stack balanced for later drawing.
                /// </summary>
                public static void DrawGeometry(this DrawingContext context,
                        Geometry geometry,
                        Brush brush,
                        double opacity)
                {
                        Guard.ArgumentIsNotNull(context, nameof(context));

                        if (geometry is null || brush is null) return;

                        bool needPopOpacity = !opacity.IsCloseTo(1);
                        if (needPopOpacity)
                        {
                                context.PushOpacity(opacity);
                        }

                        context.DrawGeometry(brush, null, geometry);

                        if (needPopOpacity)
                        {
                                context.Pop();
                        }
                }

                #endregion

                /// <summary>
                ///     Create a Geometry that is the difference of "first" while excluding "second".
                /// </summary>
                /// <param name="first">Geometry</param>
                /// <param name="second">Geometry</param>
                public static Geometry Exclude(this Geometry first, Geometry second)
                {
                        Guard.ArgumentIsNotNull(first, nameof(first));
                        Guard.ArgumentIsNotNull(second, nameof(second));

                        // Keeps the area of first that second does not cover. Freezing makes the
                        // result read-only and lets it be shared across threads.
                        var cg = new CombinedGeometry(GeometryCombineMode.Exclude, first, second);
                        cg.Freeze();
                        return cg;
                }

                #region RoundRect

                /// <summary>
                /// Traces the outline into a StreamGeometry. The using block closes the context,
                /// which commits the figure to the geometry before it is frozen.
                /// </summary>
                public static Geometry CreateRoundRectangle(Rect rect, Radii radii)
                {
                        var geometry = new StreamGeometry();
                        using (var context = geometry.Open())
                        {
                                GenerateRoundRectangle(context, rect, radii);
                        }

                        geometry.Freeze();

                        return geometry;
                }

                #endregion

                #region Shadow

                /// <summary>
                ///     Create the geometry of the outer shadow.
                /// </summary>
                public static Geometry CreateOuterShadowGeometry(
                        this Geometry geometry,
                        double degreeShadowAngle,
                        double shadowDistance)
                {
                        Guard.ArgumentIsNotNull(geometry, nameof(geometry));

                        Geometry offsetGeometry = CreateOffsetGeometry(geometry, degreeShadowAngle, shadowDistance);

                        // The shifted copy minus the original leaves the crescent that sticks out
                        // beyond the shape. A distance close to 0 produces no copy, and that null
                        // is passed on.
                        return offsetGeometry is null ? null : Exclude(offsetGeometry, geometry);
                }

                /// <summary>
                ///     Create the geometry of an inner shadow.
                /// </summary>
                public static Geometry CreateInnerShadowGeometry(this Geometry geometry, double degreeShadowAngle,
                        double shadowDistance)
                {
                        Guard.ArgumentIsNotNull(geometry, nameof(geometry));

                        Geometry offsetGeometry = CreateOffsetGeometry(geometry, degreeShadowAngle, shadowDistance);

                        // The order is reversed from the outer shadow: the original minus the
                        // shifted copy keeps the strip inside the shape that the copy no longer
                        // covers.
                        return offsetGeometry is null ? null : Exclude(geometry, offsetGeometry);
                }

                /// <summary>
                ///     Create the geometry of an inner glow.
                /// </summary>
                public static Geometry CreateInnerGlowGeometry(
                        this Geometry geometry,
                        Thickness borderThickness,
                        Thickness innerGlowThickness,
                        Rect innerRect,
                        CornerRadius cornerRadius)
                {
                        Guard.ArgumentIsNotNull(geometry, nameof(geometry));

                        // An empty glow thickness gives null rather than an empty geometry.
                        // DrawGeometry accepts that null and draws nothing.
                        if (innerGlowThickness.IsEmpty())
                        {
                                return null;
                        }

                        // The glow's inner edge is the content rectangle shrunk by the glow
                        // thickness, with radii built from the corner radius and the summed glow
                        // and border thickness. Excluding that rounded rectangle from the outer
                        // geometry leaves a ring of glow width.
                        Rect innerGlowRect = innerGlowThickness.DeflateRect(innerRect);
                        Radii innerGlowRadii = Radii.CreateInner(cornerRadius,
                                innerGlowThickness.Add(borderThickness));

                        Geometry innerShadowGeometry = CreateRoundRectangle(innerGlowRect, innerGlowRadii);

                        return Exclude(geometry, innerShadowGeometry);
                }

                /// <summary>
                ///     Create a copy of the geometry moved by an angle and a distance.
                /// </summary>
                public static Geometry CreateOffsetGeometry(this Geometry geometry, double degreeShadowAngle,
                        double shadowDistance)
                {
                        Guard.ArgumentIsNotNull(geometry, nameof(geometry));

                        // A distance close to zero returns null instead of an unshifted clone,
                        // which lets both shadow builders stop early.
                        if (shadowDistance.IsCloseTo(0))
                        {
                                return null;
                        }

                        // Clone gives an unfrozen copy, so the Transform can be set even when the
                        // source geometry is frozen.
                        Geometry offsetGeometry = geometry.Clone();

                        // Move the geometry.
                        double radianShadowAngel = DegreeToRadian(degreeShadowAngle);
                        // Worked case for direction 315 and distance 4: the angle becomes
                        // 495·π/−180 ≈ −8.64 rad, and both cosine and sine are about −0.707. The
                        // copy therefore moves by about (−2.83, −2.83), up and to the left in
                        // WPF's y-down coordinates.
                        offsetGeometry.Transform = new TranslateTransform(
                                Math.Cos(radianShadowAngel) * shadowDistance,
                                Math.Sin(radianShadowAngel) * shadowDistance);

                        offsetGeometry.Freeze();
                        return offsetGeometry;
                }

                /// <summary>
                ///     Create a copy of the geometry moved by an offset.
                /// </summary>
                public static Geometry CreateOffsetGeometry(this Geometry geometry, Vector offset)
                {
                        Guard.ArgumentIsNotNull(geometry, nameof(geometry));

                        // Unlike the angle overload, a zero vector gets no special case and still
                        // yields a frozen clone.
                        Geometry offsetGeometry = geometry.Clone();

                        // Move the geometry.
                        offsetGeometry.Transform = new TranslateTransform(offset.X, offset.Y);

                        offsetGeometry.Freeze();
                        return offsetGeometry;
                }

                #endregion

                #region Helper

                /// <summary>
                /// Adds 180 degrees and flips the sign while converting. For example, 0 becomes −π,
                /// giving a shift of (−d, 0), and 90 becomes −1.5π, giving (0, d).
                /// </summary>
                private static double DegreeToRadian(double degree)
                {
                        return (180.0 + degree) * Math.PI / -180.0;
                }

                /// <summary>
                /// Each corner has two radii, one along each adjacent edge, which gives eight arc
                /// endpoints. They are computed relative to the rectangle's top-left corner and
                /// then shifted by rect.TopLeft. The figure runs clockwise from the top edge and is
                /// closed and filled.
                /// </summary>
                private static void GenerateRoundRectangle(StreamGeometryContext context, Rect rect, Radii radii)
                {
                        var ltArcStart = new Point(radii.LeftTop, 0);
                        var rtArcStart = new Point(rect.Width - radii.RightTop, 0);
                        var trArcStart = new Point(rect.Width, radii.TopRight);
                        var brArcStart = new Point(rect.Width, rect.Height - radii.BottomRight);
                        var rbArcStart = new Point(rect.Width - radii.RightBottom, rect.Height);
                        var blArcStart = new Point(radii.LeftBottom, rect.Height);
                        var lbArcStart = new Point(0, rect.Height - radii.BottomLeft);
                        var tlArctStart = new Point(0, radii.TopLeft);

                        // Smoothing for the corner radius.
                        if (ltArcStart.X > rtArcStart.X)
                        {
                                // When two radii on one edge together exceed its length, the edge
                                // is split between them in proportion. For example, width 10 with
                                // LeftTop 8 and RightTop 4 puts both points at 8/12·10 ≈ 6.67, so
                                // the arcs meet without crossing.
                                double ltUnionRtX = radii.LeftTop / (radii.LeftTop + radii.RightTop) * rect.Width;
                                ltArcStart.X = ltUnionRtX;
                                rtArcStart.X = ltUnionRtX;
                        }

                        if (trArcStart.Y > brArcStart.Y)
                        {
                                double trUnionBrY = radii.TopRight / (radii.TopRight + radii.BottomRight) * rect.Height;
                                trArcStart.Y = trUnionBrY;
                                brArcStart.Y = trUnionBrY;
                        }

                        if (rbArcStart.X < blArcStart.X)
                        {
                                // The bottom and left edges use the same split, measured from the
                                // left and from the top.
                                double rbUnionBlX = radii.LeftBottom / (radii.LeftBottom + radii.RightBottom) *
                                                    rect.Width;
                                rbArcStart.X = rbUnionBlX;
                                blArcStart.X = rbUnionBlX;
                        }

                        if (lbArcStart.Y < tlArctStart.Y)
                        {
                                double lbTslY = radii.TopLeft / (radii.TopLeft + radii.BottomLeft) * rect.Height;
                                lbArcStart.Y = lbTslY;
                                tlArctStart.Y = lbTslY;
                        }

                        Vector offset = new(rect.TopLeft.X, rect.TopLeft.Y);

                        ltArcStart += offset;
                        rtArcStart += offset;
                        trArcStart += offset;
                        brArcStart += offset;
                        rbArcStart += offset;
                        blArcStart += offset;
                        lbArcStart += offset;
                        tlArctStart += offset;

                        context.BeginFigure(ltArcStart, true, true);
                        context.LineTo(rtArcStart, true, false);
                        // Arc extents are the distances from the corner to its two endpoints. When
                        // both are close to zero the corner is sharp, the arc is skipped, and the
                        // next LineTo reaches the corner directly.
                        double width = rect.TopRight.X - rtArcStart.X;
                        double height = trArcStart.Y - rect.TopRight.Y;
                        if (!IsZero(width) || !IsZero(height))
                        {
                                context.ArcTo(trArcStart, new Size(width, height), 0, false, SweepDirection.Clockwise,
                                        true, false);
                        }

                        context.LineTo(brArcStart, true, false);
                        width = rect.BottomRight.X - rbArcStart.X;
                        height = rect.BottomRight.Y - brArcStart.Y;
                        if (!IsZero(width) || !IsZero(height))
                        {
                                context.ArcTo(rbArcStart, new Size(width, height), 0, false, SweepDirection.Clockwise,
                                        true, false);
                        }

                        context.LineTo(blArcStart, true, false);
                        width = blArcStart.X - rect.BottomLeft.X;
                        height = rect.BottomLeft.Y - lbArcStart.Y;
                        if (!IsZero(width) || !IsZero(height))
                        {
                                context.ArcTo(lbArcStart, new Size(width, height), 0, false, SweepDirection.Clockwise,
                                        true, false);
                        }

                        // The last arc ends at ltArcStart, where the figure began, and the closed
                        // flag joins the two ends.
                        context.LineTo(tlArctStart, true, false);
                        width = ltArcStart.X - rect.TopLeft.X;
                        height = tlArctStart.Y - rect.TopLeft.Y;
                        if (!IsZero(width) || !IsZero(height))
                        {
                                context.ArcTo(ltArcStart, new Size(width, height), 0, false, SweepDirection.Clockwise,
                                        true, false);
                        }
                }

                private static bool IsZero(double value)
                {
                        return value.IsCloseTo(0);
                }

                #endregion
        }
}
