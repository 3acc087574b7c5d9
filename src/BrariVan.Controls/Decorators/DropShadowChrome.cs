/*
 * Paints a fixed black shadow around and under its child. Four thick gradient lines frame the
 * render area 5 units beyond each edge, and a black rectangle at 0.3 opacity fills the area
 * itself. The brushes and pens are built once in the constructor and reused on every render. Size,
 * offset and opacity are constants, not settable properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JetBrains.Annotations;

namespace BrariVan.Controls.Decorators
{
        [PublicAPI]
        public class DropShadowChrome : Decorator
        {
                private const PenLineCap LineCap = PenLineCap.Triangle;
                private const double BrushOpacity = 0.3;
                private const double Offset = 5.0;
                private const double ConOffset = 0.5;
                /// <summary>
                /// The pen width is twice the offset, so a line drawn 5 units outside an edge spans
                /// from 10 units out up to the edge itself.
                /// </summary>
                private const double Size = 2 * Offset;

                private readonly LinearGradientBrush _horBrush1;
                private readonly LinearGradientBrush _horBrush2;
                private readonly LinearGradientBrush _vertBrush1;
                private readonly LinearGradientBrush _vertBrush2;

                private readonly Pen _horPen1;
                private readonly Pen _horPen2;
                private readonly Pen _vertPen1;
                private readonly Pen _vertPen2;

                private readonly Color _grayColor = Colors.Black;
                private readonly Color _transparentColor = Colors.Transparent;
                private readonly Point _point01 = new(0.0, 1.0);
                private readonly Point _point00 = new(0.0, 0.0);
                private readonly Point _point10 = new(1.0, 0.0);
                private readonly Point _point50 = new(0.5, 0.0);
                private readonly Point _point05 = new(0.0, 0.5);

                /// <summary>
                /// Each brush fades from transparent at the relative midpoint of its stroke to
                /// black on the side facing the content. That side is (0,1) for the top line, (0,0)
                /// for the bottom line, (1,0) for the left line and (0,0) for the right line. All
                /// four brushes are drawn at 0.3 opacity.
                /// </summary>
                public DropShadowChrome()
                {
                        _horBrush1 = new LinearGradientBrush(_transparentColor, _grayColor, _point05, _point01)
                                {Opacity = BrushOpacity};
                        _horBrush2 = new LinearGradientBrush(_transparentColor, _grayColor, _point05, _point00)
                                {Opacity = BrushOpacity};
                        _vertBrush1 = new LinearGradientBrush(_transparentColor, _grayColor, _point50, _point10)
                                {Opacity = BrushOpacity};
                        _vertBrush2 = new LinearGradientBrush(_transparentColor, _grayColor, _point50, _point00)
                                {Opacity = BrushOpacity};

                        _horPen1 = new Pen(_horBrush1, Size) {DashCap = LineCap};
                        _horPen2 = new Pen(_horBrush2, Size) {DashCap = LineCap};
                        _vertPen1 = new Pen(_vertBrush1, Size) {DashCap = LineCap};
                        _vertPen2 = new Pen(_vertBrush2, Size) {DashCap = LineCap};
                }

                protected override void OnRender(DrawingContext drawingContext)
                {
                        drawingContext.DrawLine(_horPen1, new Point(-ConOffset, -Offset),
                                new Point(RenderSize.Width + ConOffset, -Offset));
                        drawingContext.DrawLine(_horPen2, new Point(-ConOffset, RenderSize.Height + Offset),
                                new Point(RenderSize.Width + ConOffset, RenderSize.Height + Offset));
                        drawingContext.DrawLine(_vertPen1, new Point(-Offset, -ConOffset),
                                new Point(-Offset, RenderSize.Height + ConOffset));
                        drawingContext.DrawLine(_vertPen2, new Point(RenderSize.Width + Offset, -ConOffset),
                                new Point(RenderSize.Width + Offset, RenderSize.Height + ConOffset));

                        drawingContext.DrawRectangle(
                                new SolidColorBrush(_grayColor) {Opacity = BrushOpacity},
                                null,
                                new Rect(0.0, 0.0, ActualWidth, ActualHeight));
                }
        }
}
