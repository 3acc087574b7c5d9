/*
 * Holds the command, label and display flags for one message box button. All values are fixed at
 * construction and exposed read-only, and the visibility flag is mapped to Visible or Collapsed.
 */
using System.Windows;
using System.Windows.Input;
using BrariVan.Common;

namespace GarlaTro.Magneto.UI.MessageBox
{
    internal sealed class MagnetoMessageBoxButtonViewModel
    {
        private readonly ICommand _command;
        private readonly string _text;
        private readonly bool _isVisible;
        private readonly bool _isDefault;
        private readonly bool _isCancel;

        public MagnetoMessageBoxButtonViewModel(ICommand command, string text, bool isVisible, bool isDefault, bool isCancel)
        {
            Guard.ArgumentIsNotNull(command, nameof(command));
            Guard.ArgumentIsNotNull(text, nameof(text));
            this._command = command;
            this._text = text;
            this._isVisible = isVisible;
            this._isDefault = isDefault;
            this._isCancel = isCancel;
        }

        public ICommand Command => this._command;

        public string Text => this._text;

        /// <summary>
        /// Uses Collapsed rather than Hidden, so an unused button takes no layout space. The owning
        /// view model also reads this value when it picks the close fallback and when it lists
        /// buttons for the copied text.
        /// </summary>
        public Visibility Visibility => this._isVisible ? Visibility.Visible : Visibility.Collapsed;

        public bool IsDefault => this._isDefault;

        public bool IsCancel => this._isCancel;
    }
}
