/*
 * A TextBox that selects all of its text when a click gives it focus. A mouse press sets
 * _justclicked and clears _justgotfocus, and gaining focus sets _justgotfocus. Left-button release
 * selects all only when both flags are set, that is, when focus arrived after the press. Clicking
 * inside an already focused box clears _justgotfocus first, so the caret is left as it is.
 */
using System.Windows.Input;
using System.Windows.Controls;

namespace BrariVan.Controls.AutobahnComboBoxUtils
{
    /// <summary>
    /// Class for the InputTextBox
    /// </summary>
    class InternalTextBox : TextBox
    {
        #region Fields

        private bool _justclicked;
        private bool _justgotfocus;

        #endregion Fields

        #region Methods

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            _justgotfocus = false;
            _justclicked = true;
            base.OnPreviewMouseDown(e);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            _justgotfocus = true;
            base.OnGotKeyboardFocus(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (_justgotfocus && _justclicked) SelectAll();
            _justgotfocus = false;
            _justclicked = false;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // Base is not called, and capture is released on any mouse-button release.
            ReleaseMouseCapture();
        }

        #endregion Methods
    }
}
