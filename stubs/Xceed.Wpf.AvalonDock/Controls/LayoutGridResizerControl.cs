// Stand-in for the docking library's splitter between panes (used by
// src/Xceed.Wpf.AvalonDock): a plain thumb whose drag events the pane group handles, with the
// brush and opacity its drag ghost takes.
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Xceed.Wpf.AvalonDock.Controls
{
    internal sealed class LayoutGridResizerControl : Thumb
    {
        public static readonly DependencyProperty BackgroundWhileDraggingProperty =
            DependencyProperty.Register(nameof(BackgroundWhileDragging), typeof(Brush), typeof(LayoutGridResizerControl), new FrameworkPropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty OpacityWhileDraggingProperty =
            DependencyProperty.Register(nameof(OpacityWhileDragging), typeof(double), typeof(LayoutGridResizerControl), new FrameworkPropertyMetadata(0.5));

        public Brush BackgroundWhileDragging
        {
            get => (Brush)GetValue(BackgroundWhileDraggingProperty);
            set => SetValue(BackgroundWhileDraggingProperty, value);
        }

        public double OpacityWhileDragging
        {
            get => (double)GetValue(OpacityWhileDraggingProperty);
            set => SetValue(OpacityWhileDraggingProperty, value);
        }
    }
}
