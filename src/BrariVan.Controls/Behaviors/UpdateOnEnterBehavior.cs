/*
 * Pushes a chosen binding to its source when Enter is pressed on the associated element, then
 * selects all text if the element is a TextBoxBase. UpdateOnEnter names the dependency property
 * whose Binding or MultiBinding is updated. After a successful update, the command runs if it is
 * set and IsEnabled is true. ShouldHandle decides whether the key is marked handled.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace BrariVan.Controls.Behaviors
{
    public class UpdateOnEnterBehavior : CommandBehavior<UIElement>
    {
        public static readonly DependencyProperty UpdateOnEnterProperty =
            DependencyProperty.Register("UpdateOnEnter", typeof(System.Windows.DependencyProperty), typeof(UpdateOnEnterBehavior));

        public DependencyProperty UpdateOnEnter
        {
            get { return (DependencyProperty)GetValue(UpdateOnEnterProperty); }
            set { SetValue(UpdateOnEnterProperty, value); }
        }

        /// <summary>
        /// Plain CLR property, not a dependency property, so it can't be bound.
        /// </summary>
        public bool ShouldHandle { get; set; }

        public static readonly DependencyProperty IsEnabledProperty =
          DependencyProperty.Register("IsEnabled", typeof(bool), typeof(UpdateOnEnterBehavior), new PropertyMetadata(true));

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        protected override void OnAttached()
        {
            AssociatedObject.KeyDown += HandleKeyDown;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.KeyDown -= HandleKeyDown;
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ProcessEnterKey();
                e.Handled = ShouldHandle;
            }
        }

        /// <summary>
        /// Text is selected even when no binding was found or updated.
        /// </summary>
        private void ProcessEnterKey()
        {
            DoUpdateSource();

            var textBox = AssociatedObject as TextBoxBase;
            textBox?.SelectAll();
        }

        private void DoUpdateSource()
        {
            if (UpdateOnEnter == null) return;

            // A single Binding is tried first; a MultiBinding is used only when the property has
            // no plain binding expression.
            var expression = (BindingExpressionBase)BindingOperations.GetBindingExpression(AssociatedObject, UpdateOnEnter) ??
                             BindingOperations.GetMultiBindingExpression(AssociatedObject, UpdateOnEnter);

            if (expression == null) return;

            expression.UpdateSource();

            if (Command != null && IsEnabled)
            {
                CallCommand();
            }
        }
    }
}
