using System.Windows;
using System.Windows.Input;

namespace BrariVan.Controls.Behaviors
{
    /// <summary>
    /// Links a KeyDown-Event on the attached element to a command.
    /// </summary>
    public class KeyDownCommandBehavior : CommandBehavior<UIElement> {

        /// <summary>
        /// If Key is not set it defaults to Return.
        /// </summary>
        public static readonly DependencyProperty KeyProperty =
            DependencyProperty.Register("Key", typeof(Key), typeof(KeyDownCommandBehavior), new PropertyMetadata(Key.Return));

        /// <summary>
        /// Used to define For Which Key the behavior should trigger. When not set it defaults to <see cref="Key.Return"/>.
        /// </summary>
        public Key Key {
            get { return (Key)GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        protected override void OnAttached() {
            AssociatedObject.KeyDown += OnEvent;
        }

        protected override void OnDetaching() {
            AssociatedObject.KeyDown -= OnEvent;
        }

        private void OnEvent(object sender, KeyEventArgs e) {
            // Only KeyDown events that reach the element unhandled arrive here.
            if (e.Key == Key) {
                CallCommand();
            }
        }
    }
}
