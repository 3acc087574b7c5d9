/*
 * Gets the matrix that converts a visual's device pixels into device-independent units, or
 * identity when it has no presentation source or composition target.
 */
using JetBrains.Annotations;
using System.Windows;
using System.Windows.Media;

namespace BrariVan.Toolbar.Foundation.UI.Windows
{
	public static class VisualExtensions
	{
		public static Matrix GetTransformFromDeviceMatrix([NotNull] this Visual visual)
		{
			Argument.RequireNotNull(visual, "visual");
			var source = PresentationSource.FromVisual(visual);
			return source == null || source.CompositionTarget == null ? Matrix.Identity : source.CompositionTarget.TransformFromDevice;
		}
	}
}
