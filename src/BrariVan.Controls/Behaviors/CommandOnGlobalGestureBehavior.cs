/*
 * Runs a bound command when a chosen key and modifier combination is pressed anywhere, using a
 * process-wide keyboard hook instead of WPF focus routing. The hook is taken on attach and again
 * on each Loaded, and released on Unloaded and on detach. A flag stops takes and releases from
 * doubling up. Each hooked key-down translates the WPF Modifiers and Key properties and compares
 * them with the event's Windows Forms modifiers and key code.
 */
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using BrariVan.MouseKeyboardHelper;
using BrariVan.Controls.Hooks;
using Microsoft.Xaml.Behaviors;
using Keys = System.Windows.Forms.Keys;

namespace BrariVan.Controls.Behaviors
{
    public class CommandOnGlobalGestureBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command",
            typeof(ICommand), typeof(CommandOnGlobalGestureBehavior), new UIPropertyMetadata());

        public static readonly DependencyProperty ModifiersProperty = DependencyProperty.Register("Modifiers",
            typeof(ModifierKeys), typeof(CommandOnGlobalGestureBehavior), new UIPropertyMetadata());

        public static readonly DependencyProperty KeyProperty = DependencyProperty.Register("Key",
            typeof(Key), typeof(CommandOnGlobalGestureBehavior), new UIPropertyMetadata());

        /// <summary>
        /// Windows Forms form of Modifiers, computed on the first key event and reused for every
        /// later one.
        /// </summary>
        private Keys? _modifiers;

        /// <summary>
        /// True while OnKeyDown is subscribed and a global hook is held. Because of it, attaching
        /// followed by Loaded adds only one hook.
        /// </summary>
        private bool _hooked;

        public ICommand Command
        {
            get { return (ICommand) GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public ModifierKeys Modifiers
        {
            get { return (ModifierKeys) GetValue(ModifiersProperty); }
            set { SetValue(ModifiersProperty, value); }
        }

        public Key Key
        {
            get { return (Key) GetValue(KeyProperty); }
            set { SetValue(KeyProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Each add of the global hook is matched by exactly one remove, on unload or clean-up,
            // keeping adds and removes paired.
            TakeHook();
            AssociatedObject.Unloaded += OnUnloaded;
            AssociatedObject.Loaded += OnLoaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            CleanUpBehavior();
        }

        private void CleanUpBehavior()
        {
            AssociatedObject.Unloaded -= OnUnloaded;
            AssociatedObject.Loaded -= OnLoaded;
            ReleaseHook();
        }

        private void ReleaseHook()
        {
            if (!_hooked)
                return;
            _hooked = false;
            GlobalHook.KeyDown -= OnKeyDown;
            GlobalHook.RemoveGlobalHook();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            TakeHook();
        }

        private void TakeHook()
        {
            if (_hooked)
                return;
            GlobalHook.AddGlobalHook();
            GlobalHook.KeyDown += OnKeyDown;
            _hooked = true;
        }

        private void OnKeyDown(global::System.Windows.Forms.KeyEventArgs args)
        {
            // Early return if there is no command attached.
            if (Command == null)
                return;
            // The comparison is exact: if Control|Shift is requested, pressing Control+Shift+Alt
            // does not match.
            if (GetRequestedModifiers() == args.Modifiers)
            {
                // WPF Key values differ from Win32 virtual-key codes, so Key is converted before
                // it is compared with the Forms key code, whose values are virtual-key codes;
                // Key.A becomes 65, the value of Keys.A.
                var key = KeyInterop.VirtualKeyFromKey(Key);
                if (key == (int) args.KeyCode)
                {
                    // The command receives a fresh object as its parameter, not a bound value.
                    var parameter = new object();
                    if (Command.CanExecute(parameter))
                        Command.Execute(parameter);
                }
            }
        }

        /// <summary>
        /// Only Alt, Control and Shift are translated. For example, ModifierKeys.Control |
        /// ModifierKeys.Alt yields Keys.Control | Keys.Alt, and no flags yields Keys.None.
        /// </summary>
        private Keys GetRequestedModifiers()
        {
            if (_modifiers.HasValue)
                return _modifiers.Value;
            Keys result = Keys.None;
            if ((Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                result |= Keys.Alt;
            if ((Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                result |= Keys.Control;
            if ((Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                result |= Keys.Shift;
            _modifiers = result;
            return _modifiers.Value;
        }

        /// <summary>
        /// The global hook is released on Unloaded and taken again on Loaded.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ReleaseHook();
        }
    }
}
