/*
 * Contract for a live window that can host further dialogs; it extends the reference type that
 * IDialogService accepts. Its Window is non-null, and it also activates, raises and centres that
 * window.
 */
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.UI.Windows;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs
{
	public interface IWindowContext : IWindowContextReference
	{
		[NotNull]
		IWindow Window { get; }

		Task<bool?> ShowDialog(IDialogViewModel viewModel, CancellationToken cancellationToken = default);
		Task Show(IDialogViewModel viewModel, WindowStartupLocation? windowStartupLocation = null);
		void ActivateWindow();
		void BringToFrontAndCenterOnActiveScreen();
		/// <summary>
		/// Takes and returns a System.Drawing.Rectangle, not a WPF Rect.
		/// </summary>
		Rectangle BringToFrontAndCenter(Rectangle targetRectangle);
	}
}
