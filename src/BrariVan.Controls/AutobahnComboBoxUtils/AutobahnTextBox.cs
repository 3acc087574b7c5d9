/*
 * Shows a hint overlay, drawn by the RichTextView template part, next to or behind what the user
 * types into the inner TextBox part. Once a template is applied, changes to the enabled state, the
 * hint-related properties, the completion context, the typed text and keyboard focus all pass
 * through NoEvents into RefreshHintText. RefreshHintText picks one hint: the untyped tail of the
 * first completion candidate, the disabled text, or the input hint. Two mouse flags defer
 * select-all until the button is released when focus arrives by a click. With MatchingInputOnly
 * set, typed characters that would leave no matching candidate are rejected before the TextBox
 * sees them.
 */
using System;
using System.Linq;
using BrariVan.Common;
using BrariVan.Controls.AutobahnComboBoxUtils.RichView;
using BrariVan.Controls.AutobahnComboBoxUtils.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BrariVan.Controls.AutobahnComboBoxUtils
{
    [TemplatePart(Name = PartHinttextview, Type = typeof (RichTextView))]
    [TemplatePart(Name = PartInupttextbox, Type = typeof (TextBox))]
    public class AutobahnTextBox : Control
    {
        internal static readonly DependencyProperty CompletionContextProperty =
            DependencyProperty.Register("CompletionContext", typeof(ICompletionContext), typeof(AutobahnTextBox));

        internal static readonly DependencyProperty HintTextForegroundProperty =
            DependencyProperty.Register("HintTextForeground", typeof(Brush), typeof(AutobahnTextBox));

        /// <summary>
        /// When true and a CompletionContext is set, PreviewTextInputHandler cancels any keystroke
        /// whose result matches no string candidate.
        /// </summary>
        internal static readonly DependencyProperty MatchingInputOnlyProperty =
            DependencyProperty.Register("MatchingInputOnly", typeof(bool), typeof(AutobahnTextBox));

        public bool HintOnTyping
        {
            get { return (bool) GetValue(HintOnTypingProperty); }
            set { SetValue(HintOnTypingProperty, value); }
        }

        /// <summary>
        /// Re-entrancy guard owned by NoEvents. While one guarded action runs, nested guarded calls
        /// are dropped, such as the change notifications raised by RefreshHintText itself.
        /// </summary>
        private bool _processingEvent;
        /// <summary>
        /// Set when the inner box gains focus while the left button is down, so select-all waits
        /// for the mouse-up handler.
        /// </summary>
        private bool _shouldSelectText;
        private bool _mouseLeftButtonPressed;
        private const string PartHinttextview = "PART_HintTextView";
        private const string PartInupttextbox = "PART_InputTextBox";
        /// <summary>
        /// Shares TextBox's CharacterCasing property. OnApplyTemplate copies the value to the inner
        /// box.
        /// </summary>
        private static readonly DependencyProperty CharacterCasingProperty = TextBox.CharacterCasingProperty.AddOwner(typeof(AutobahnTextBox));

        private static readonly DependencyProperty DisabledTextProperty = DependencyProperty.Register("DisabledText", typeof(string), typeof(AutobahnTextBox));

        private static readonly DependencyProperty HintTextProperty = DependencyProperty.Register("HintText", typeof(RichText), typeof(AutobahnTextBox));

        /// <summary>
        /// Defaults to true, so completion hints show unless this is turned off.
        /// </summary>
        private static readonly DependencyProperty HintOnTypingProperty = DependencyProperty.Register("HintOnTyping", typeof(bool), typeof(AutobahnTextBox), new PropertyMetadata(true));

        private static readonly DependencyProperty InputHintTextProperty = DependencyProperty.Register("InputHintText", typeof(string), typeof(AutobahnTextBox));

        public CharacterCasing CharacterCasing
        {
            get { return (CharacterCasing) GetValue(CharacterCasingProperty); }
            set { SetValue(CharacterCasingProperty, value); }
        }

        public ICompletionContext CompletionContext
        {
            get { return (ICompletionContext) GetValue(CompletionContextProperty); }
            set { SetValue(CompletionContextProperty, value); }
        }

        public string DisabledText
        {
            get { return (string) GetValue(DisabledTextProperty); }
            set { SetValue(DisabledTextProperty, value); }
        }

        public RichText HintText
        {
            get { return (RichText)GetValue(HintTextProperty); }
            // Only RefreshHintText assigns this, and it also pushes the value to the view.
            private set { SetValue(HintTextProperty, value); }
        }

        public Brush HintTextForeground
        {
            get { return (Brush) GetValue(HintTextForegroundProperty); }
            set { SetValue(HintTextForegroundProperty, value); }
        }

        public string InputHintText
        {
            get { return (string) GetValue(InputHintTextProperty); }
            set { SetValue(InputHintTextProperty, value); }
        }

        public bool MatchingInputOnly
        {
            get { return (bool) GetValue(MatchingInputOnlyProperty); }
            set { SetValue(MatchingInputOnlyProperty, value); }
        }

        protected RichTextView HintTextView
        {
            // Looked up by name on every access. It is null when no template is applied or the
            // part is absent.
            get { return FindTemplateName(PartHinttextview) as RichTextView; }
        }

        protected TextBox InputTextBox
        {
            get { return FindTemplateName(PartInupttextbox) as TextBox; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Without the input part no handlers are wired and the hint is never computed.
            if (InputTextBox == null)
                return;

            this.AddPropertyChangedHandler(IsEnabledProperty,
                (sender, args) => NoEvents(RefreshHintText));

            this.AddPropertyChangedHandler(HintTextProperty,
                (sender, args) => NoEvents(RefreshHintText));

            this.AddPropertyChangedHandler(DisabledTextProperty,
                (sender, args) => NoEvents(RefreshHintText));

            this.AddPropertyChangedHandler(CompletionContextProperty,
                (sender, args) => NoEvents(RefreshHintText));

            this.AddPropertyChangedHandler(InputHintTextProperty,
                (sender, args) => NoEvents(RefreshHintText));

            // handledEventsToo keeps the button-state flags accurate even when the inner TextBox
            // marks mouse events handled.
            this.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(InputTextBoxLeftMouseDown), handledEventsToo: true);

            this.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(InputTextBoxLeftMouseUp), handledEventsToo: true);

            InputTextBox.AddPropertyChangedHandler(TextBox.TextProperty,
                (sender, args) => NoEvents(RefreshHintText));

            InputTextBox.CharacterCasing = CharacterCasing;

            InputTextBox.PreviewTextInput += PreviewTextInputHandler;

            InputTextBox.AddPropertyChangedHandler(IsKeyboardFocusWithinProperty,
                (sender, args) => NoEvents(InputTextBoxIsKeyboardFocusWithinChanged));

            // HintTextView is used here without a null check, so a template that has the input
            // part must also supply PART_HintTextView.
            HintTextView.MouseLeftButtonDown += HintTextMouseDown;

            RefreshHintText();
        }

        /// <summary>
        /// Returns null when there is no context, when there are no candidates, or when the first
        /// candidate is not a string. A later string candidate is never considered.
        /// </summary>
        protected string GetFirstCompletionCandidate()
        {
            if (CompletionContext == null)
                return null;

            return CompletionContext
                .GetMatchingCandidates(InputTextBox.Text)
                .FirstOrDefault() as string;
        }

        /// <summary>
        /// Focusing this control reaches OnGotKeyboardFocus, which forwards focus to the input box.
        /// Marking the event handled stops further routing.
        /// </summary>
        protected void HintTextMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (InputTextBox != null)
            {
                Focus();
                e.Handled = true;
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);

            var hasString = e.Data.GetDataPresent(typeof(string));
            e.Effects = hasString ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);

            // Focus is redirected only when the control itself, not a child, becomes focused. This
            // avoids re-focusing when the input box already holds focus.
            if (InputTextBox != null && e.NewFocus == this)
                Keyboard.Focus(InputTextBox);

            e.Handled = true;
        }

        protected void NoEvents(Action action)
        {
            action.ArgumentIsNotNull(nameof(action));

            // The action is skipped while another guarded action runs or while no template is set.
            if (_processingEvent || Template == null)
                return;

            _processingEvent = true;
            action();
            _processingEvent = false;
        }

        protected object FindTemplateName(string name)
        {
            name.ArgumentIsNotNull(nameof(name));

            return Template?.FindName(name, this);
        }

        protected void RefreshHintText()
        {
            if (HintTextView == null)
                return;

            RichText hintText = null;

            // first check inputText <> completionContext

            if (IsEnabled && CompletionContext != null && HintOnTyping)
            {
                string candidate = GetFirstCompletionCandidate();
                if (candidate != null && candidate.StartsWith(InputTextBox.Text))
                {
                    hintText = new RichText(candidate.Substring(InputTextBox.Text.Length));
                }
            }

            // next, check if we shall display a "disabled text"
            if (!IsEnabled && DisabledText != null && InputTextBox.Text == string.Empty)
            {
                hintText = DisabledText;
            }

            // at final, check if there is any input hint
            if (IsEnabled && string.IsNullOrEmpty(InputTextBox.Text) &&
                InputHintText != null && IsKeyboardFocusWithin == false)
            {
                hintText = InputHintText;
            }

            // When this is reached through NoEvents, the HintTextProperty change notification
            // raised here is swallowed by the guard.
            HintText = hintText;
            HintTextView.RichText = HintText;
        }

        private void InputTextBoxLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            _mouseLeftButtonPressed = true;
        }

        /// <summary>
        /// Clears the pressed flag and performs a select-all that was deferred when focus arrived
        /// by a click.
        /// </summary>
        private void InputTextBoxLeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            _mouseLeftButtonPressed = false;

            if (_shouldSelectText)
            {
                _shouldSelectText = false;
                SelectText();
            }
        }

        /// <summary>
        /// On gaining focus by keyboard, text is selected at once; by mouse, selection waits for
        /// mouse-up. On losing focus both flags reset, so a stale press cannot trigger a later
        /// selection.
        /// </summary>
        private void InputTextBoxIsKeyboardFocusWithinChanged()
        {
            RefreshHintText();

            if (InputTextBox != null && InputTextBox.IsKeyboardFocusWithin)
            {
                _shouldSelectText = _mouseLeftButtonPressed;
                if (!_mouseLeftButtonPressed)
                {
                    SelectText();
                }
            }
            else
            {
                _mouseLeftButtonPressed = false;
                _shouldSelectText = false;
            }
        }

        private void SelectText()
        {
            InputTextBox?.SelectAll();
        }

        /// <summary>
        /// Casing is applied first because the TextBox converts input later, so the match must use
        /// the converted form.
        /// </summary>
        private void PreviewTextInputHandler(object sender, TextCompositionEventArgs args)
        {
            NoEvents(() =>
            {
                string text = args.Text;
                if (MatchingInputOnly && CompletionContext != null)
                {
                    if (InputTextBox.CharacterCasing == CharacterCasing.Upper)
                    {
                        text = text.ToUpper();
                    }

                    if (InputTextBox.CharacterCasing == CharacterCasing.Lower)
                    {
                        text = text.ToLower();
                    }

                    // Builds the text as it would be after the typed text replaces the selection.
                    // For example, with "Bern", SelectionStart 1 and SelectionLength 2, typing "a"
                    // gives "B"+"a"+"n" = "Ban".
                    var newText = InputTextBox.Text.Substring(0, InputTextBox.SelectionStart) + text +
                                  InputTextBox.Text.Substring(InputTextBox.SelectionStart + InputTextBox.SelectionLength);

                    // Candidates that are not strings, or equal the separator literal, do not
                    // count as matches.
                    if (!CompletionContext.GetMatchingCandidates(newText).Any(s => s is string && ((string)s != "--predefined-separator--")))
                        args.Handled = true;
                }
            });
        }
    }
}
