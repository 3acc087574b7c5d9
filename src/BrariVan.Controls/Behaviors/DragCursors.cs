/*
 * Loads the two drag cursors once, in the static constructor, from the grabcursor and
 * graberrorcursor .cur resources, and shares them as read-only fields.
 */
using System.Windows.Input;

namespace BrariVan.Controls.Behaviors
{
	public class DragCursors {
		public static readonly Cursor DragCursor;
		public static readonly Cursor DragCursorError;

		static DragCursors() {
			DragCursor = new Cursor(PackUri.GetResourceStream(typeof(DragCursors), "Resources/grabcursor.cur"));
			DragCursorError = new Cursor(PackUri.GetResourceStream(typeof(DragCursors), "Resources/graberrorcursor.cur"));
		}
	}
}
