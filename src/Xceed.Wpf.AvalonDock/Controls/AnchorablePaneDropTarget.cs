/*
 * Builds the drop targets for an anchorable pane: it draws the highlight shown while dragging over
 * a target, tests whether the drag point is over it, and hands the drop to its model. The preview
 * and the hit test use two different rectangles. The preview is drawn from the pane's rectangle in
 * root-visual coordinates. The hit test uses the detection rectangle in physical screen
 * coordinates, because drag points arrive in screen space.
 */
using System.Windows;
using System.Windows.Media;
using Xceed.Wpf.AvalonDock.Docking.VisualHelper;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Controls
{
    internal sealed class AnchorablePaneDropTarget : DependencyObject, IDropTarget
    {
        /// <summary>
        /// Supplies the target type, the tab index and the drop area, and performs the actual drop.
        /// </summary>
        private readonly IDropTargetModel _dropTargetModel;
        /// <summary>
        /// Area that reacts to the drag, which for a tab target is that tab's rectangle.
        /// </summary>
        private readonly FrameworkElementRect _detectionRect;

        public AnchorablePaneDropTarget(
            IDropTargetModel dropTargetModel,
            FrameworkElementRect detectionRect)
        {
            _detectionRect = detectionRect;
            _dropTargetModel = dropTargetModel;
        }

        public IDropTargetModel Model => _dropTargetModel;

        public Geometry GetPreviewPath()
        {
            // Rect is a struct, so the offsets and size changes below alter only this local copy
            // and not the pane's stored rectangle.
            Rect areaRect = _dropTargetModel.DropArea.PaneControlRect.LogicalRectToRootVisual;
            switch (_dropTargetModel.Type)
            {
                // Each side case keeps the matching half of the pane, then falls through to the
                // shared return. For example, a 200x100 pane at (0,0) docked Bottom becomes the
                // rectangle at (0,50) sized 200x50.
                case DropTargetType.AnchorablePaneDockBottom:
                    areaRect.Offset(0, areaRect.Height/2);
                    areaRect.Height = areaRect.Height/2;
                    goto case DropTargetType.AnchorablePaneDockInside;
                case DropTargetType.AnchorablePaneDockTop:
                    areaRect.Height = areaRect.Height/2;
                    goto case DropTargetType.AnchorablePaneDockInside;
                case DropTargetType.AnchorablePaneDockLeft:
                    areaRect.Width = areaRect.Width/2;
                    goto case DropTargetType.AnchorablePaneDockInside;
                case DropTargetType.AnchorablePaneDockRight:
                    areaRect.Offset(areaRect.Width/2, 0);
                    areaRect.Width = areaRect.Width/2;
                    goto case DropTargetType.AnchorablePaneDockInside;
				case DropTargetType.AnchorablePaneDockInside:
                    // Side types and the plain center target (tab index -1) get a simple
                    // rectangle. Only a tab-specific inside target goes on to draw the tab-shaped
                    // outline.
                    if (_dropTargetModel.TabIndex == -1 || _dropTargetModel.Type != DropTargetType.AnchorablePaneDockInside)
                        return new RectangleGeometry(areaRect);

                    Rect tabItemRect = _detectionRect.LogicalRectToRootVisual;

                    // The outline runs along the bottom of the tab strip to the tab, up around the
                    // tab, back down, across to the right edge, and then around the pane body
                    // below the strip, so the tab and the content area highlight as one shape.
                    var outline = new PathFigure { StartPoint = new Point(areaRect.Left, tabItemRect.Bottom) };
                    outline.Segments.Add(new LineSegment { Point = tabItemRect.BottomLeft });
                    outline.Segments.Add(new LineSegment { Point = tabItemRect.TopLeft });
                    outline.Segments.Add(new LineSegment { Point = tabItemRect.TopRight });
                    outline.Segments.Add(new LineSegment { Point = tabItemRect.BottomRight });
                    outline.Segments.Add(new LineSegment { Point = new Point(areaRect.Right, tabItemRect.Bottom) });
                    outline.Segments.Add(new LineSegment { Point = areaRect.BottomRight });
                    outline.Segments.Add(new LineSegment { Point = areaRect.BottomLeft });
                    outline.IsClosed = true;
                    outline.IsFilled = true;

                    // Freezing makes the figure immutable before it is handed to the PathGeometry.
                    outline.Freeze();

                    return new PathGeometry(new[] { outline });

			}
            // Reached for any target type that has no case above.
            throw new System.NotSupportedException();
        }

        public void Drop(LayoutAnchorablePaneGroup panesToDrop)
        {
            _dropTargetModel.Drop(panesToDrop);
        }

        public bool HitTest(Point dragPoint)
        {
            return _detectionRect.PhysicalRectToScreen.Contains(dragPoint);
        }
    }
}
