/*
 * Lets Escape in a TextBox discard edits by reading the bound source value back into the Text
 * property. OnKeyPressed reacts only to Escape, calls UndoText, then marks the key handled if
 * ShallowEscapeEvent is set. UndoText requires a DataContext and a binding on Text. It refreshes
 * the text from the source, and can focus the box and select its content.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrariVan.Controls.Behaviors
{
    public sealed class UndoTextOnEscBehavior : Behavior<TextBox>
    {
        #region Fields

        public static readonly DependencyProperty SelectAllTextAfterUndoProperty =
        DependencyProperty.Register("SelectAllTextAfterUndo", typeof(bool), typeof(UndoTextOnEscBehavior), new PropertyMetadata(default(bool)));

        public static readonly DependencyProperty ShallowEscapeEventProperty =
         DependencyProperty.Register("ShallowEscapeEvent", typeof(bool), typeof(UndoTextOnEscBehavior), new PropertyMetadata(default(bool)));

        #endregion Fields

        public bool SelectAllTextAfterUndo
        {
            get { return (bool)GetValue(SelectAllTextAfterUndoProperty); }
            set { SetValue(SelectAllTextAfterUndoProperty, value); }
        }

        public bool ShallowEscapeEvent
        {
            get { return (bool)GetValue(ShallowEscapeEventProperty); }
            set { SetValue(ShallowEscapeEventProperty, value); }
        }

        #region Methods

        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject != null)
            {
                AssociatedObject.KeyDown += OnKeyPressed;
            }
        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null)
            {
                AssociatedObject.KeyDown -= OnKeyPressed;
            }

            base.OnDetaching();
        }

        private void OnKeyPressed(object sender, KeyEventArgs e)
        {
            // A null argument is ignored rather than thrown.
            if (e == null || e.Key != Key.Escape) return;

            UndoText();

            // Set after UndoText, so if UndoText throws, the key is left unhandled. When
            // ShallowEscapeEvent is false, the Escape key keeps routing to other handlers.
            e.Handled = ShallowEscapeEvent;
        }

        private void UndoText()
        {
            var associatedObject = AssociatedObject;
            if (associatedObject == null) return;

            // Both checks throw InvalidOperationException with the same resource format, filled
            // with the name of the missing property: DataContext here, Text below.
            if (associatedObject.DataContext == null)
            {
                throw new InvalidOperationException(
                    string.Format(
                        Properties.Resources.Culture,
                        Properties.Resources.DependencyPropertyHasNoBindingFormat,
                        FrameworkElement.DataContextProperty.Name));
            }

            var binding = associatedObject.GetBindingExpression(TextBox.TextProperty);
            if (binding == null)
            {
                throw new InvalidOperationException(
                    string.Format(
                        Properties.Resources.Culture,
                        Properties.Resources.DependencyPropertyHasNoBindingFormat,
                        TextBox.TextProperty.Name));
            }

            // Copies the current source value back into Text. If the source already holds the
            // edited text, for example because the binding updates on every change, nothing
            // visibly changes.
            binding.UpdateTarget();

            if (SelectAllTextAfterUndo)
            {
                if (!associatedObject.IsKeyboardFocusWithin) associatedObject.Focus();
                associatedObject.SelectAll();
            }
        }

        #endregion Methods
    }
}
