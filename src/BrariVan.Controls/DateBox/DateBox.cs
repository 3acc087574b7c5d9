/*
 * A WPF date-entry control that pairs a templated text box with a popup date selector. Typed text
 * is parsed into a CompositeDate held in SelectedDate, and text that cannot be parsed is kept as a
 * string in that CompositeDate. Changes to Text and SelectedDate each rewrite the other, and a
 * guard comparing Text with the SelectedDate string representation stops the loop. Minimum,
 * maximum and blackout dates are checked after each SelectedDate change, and the result is stored
 * on an internal state object bound to a private property. When the toggle button is hidden,
 * focus, left-click and Return on the text box open or close the popup instead.
 */
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Controls.Behaviors;
using BrariVan.Controls.Extensions;
using BrariVan.Controls.SpeechBubble;
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using SpeechBubblePlacement = BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble.SpeechBubblePlacement;

namespace BrariVan.Controls.DateBox
{
    /// <summary>
    /// Named template parts found in OnApplyTemplate. The selector and text box are looked up only
    /// when the popup part exists, so a template without PART_Popup leaves the control without
    /// text-box handlers.
    /// </summary>
    [TemplatePart(Name = PartPopup, Type = typeof(Popup))]
    [TemplatePart(Name = PartDateSelector, Type = typeof(DateSelector))]
    [TemplatePart(Name = PartTextbox, Type = typeof(TextBox))]
    public class DateBox : Control
    {
        private const string PartPopup = "PART_Popup";
        private const string PartDateSelector = "PART_DateSelector";
        private const string PartTextbox = "PART_TextBox";
        /// <summary>
        /// Handled by SelectDateTextCommandExecuted, which copies the command parameter's
        /// ToString() into Text and closes the popup.
        /// </summary>
        public static readonly RoutedUICommand SetDateTextCommand = new RoutedUICommand();

        public static readonly DependencyProperty ShowWatermarkProperty =
          DependencyProperty.Register("ShowWatermark",
            typeof(bool),
            typeof(DateBox), new PropertyMetadata(true));

        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register("Watermark",
            typeof(string),
            typeof(DateBox), null);

        /// <summary>
        /// Every change runs OnTextChanged, which reparses the text into SelectedDate.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text",
              typeof(string),
              typeof(DateBox),
              new PropertyMetadata(null, TextChanged));

        /// <summary>
        /// Private target of the validation binding set up in the constructor. Nothing in this
        /// class reads its value; it gives _bindingForValidation a place on the control.
        /// </summary>
        private static readonly DependencyProperty InvalidStateHolderProperty =
            DependencyProperty.Register("InvalidStateHolder",
                typeof(bool),
                typeof(DateBox));

        public static readonly DependencyProperty TextBoxStyleProperty =
            DependencyProperty.Register("TextBoxStyle", typeof(Style), typeof(DateBox));

        public static readonly DependencyProperty WaterMarkTextBlockStyleProperty =
            DependencyProperty.Register("WaterMarkTextBlockStyle", typeof(Style), typeof(DateBox));

        /// <summary>
        /// Two-way by default, so a bound source receives the dates parsed from typed text. Each
        /// change rewrites Text and revalidates.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty =
            DependencyProperty.Register("SelectedDate",
                typeof(CompositeDate),
                typeof(DateBox),
                new FrameworkPropertyMetadata(new CompositeDate(), SelectedDateChanged) { BindsTwoWayByDefault = true });

        public static readonly DependencyProperty VisibleRangeProperty =
            DependencyProperty.Register("VisibleRange",
                typeof(Range<UtcTime>),
                typeof(DateBox));

        /// <summary>
        /// Defaults to CurrentUICulture. The coerce callback turns null into CurrentUICulture, and
        /// a change reparses the current Text under the new culture.
        /// </summary>
        public static readonly DependencyProperty CultureProperty =
            DependencyProperty.Register("Culture", typeof(CultureInfo), typeof(DateBox), new UIPropertyMetadata(CultureInfo.CurrentUICulture, CulturePropertyChanged, CulturePropertyCoerce));

        /// <summary>
        /// Turns free text into a UtcTime using the culture and a default date passed in by
        /// OnTextChanged.
        /// </summary>
        private readonly IBrokenDateParser _brokenDateParser = new BrokenDateParser();

        /// <summary>
        /// Binding over _internalState, created once in the constructor and attached to
        /// InvalidStateHolderProperty.
        /// </summary>
        private readonly Binding _bindingForValidation;

        /// <summary>
        /// Holds the IsInvalid flag written through the IsInvalidState setter.
        /// </summary>
        private readonly ControlInternalState _internalState;

        /// <summary>
        /// Used as the base date when parsing text and as the date shown when the popup opens with
        /// no selection. When null, today's UTC date is used.
        /// </summary>
        public static readonly DependencyProperty DefaultDateProperty =
            DependencyProperty.Register("DefaultDate",
                typeof(UtcTime?),
                typeof(DateBox));

        /// <summary>
        /// A null value or UtcTime.Undefined means there is no lower bound. A change revalidates
        /// the current date.
        /// </summary>
        public static readonly DependencyProperty MinimumDateProperty =
            DependencyProperty.Register(nameof(MinimumDate),
                typeof(UtcTime?),
                typeof(DateBox),
                new PropertyMetadata(MinMaxRangeChanged));

        /// <summary>
        /// A null value or UtcTime.Undefined means there is no upper bound. A change revalidates
        /// the current date.
        /// </summary>
        public static readonly DependencyProperty MaximumDateProperty =
           DependencyProperty.Register(nameof(MaximumDate),
             typeof(UtcTime?),
             typeof(DateBox),
             new PropertyMetadata(MinMaxRangeChanged));

        /// <summary>
        /// Defaults to an empty sequence, and a change revalidates the current date.
        /// </summary>
        public static readonly DependencyProperty BlackoutDatesProperty =
            DependencyProperty.Register("BlackoutDates",
              typeof(IEnumerable<UtcTime>),
              typeof(DateBox),
              new UIPropertyMetadata(Enumerable.Empty<UtcTime>(), BlackoutDatesChanged));

        /// <summary>
        /// Opening pushes the selected or default date into the selector. Closing clears the
        /// selector's VisibleRange.
        /// </summary>
        public static readonly DependencyProperty IsCalendarOpenedProperty =
            DependencyProperty.Register("IsCalendarOpened",
                typeof(bool),
                typeof(DateBox),
                new PropertyMetadata(false, IsCalendarOpenedChanged));

        public static readonly DependencyProperty TodayProperty =
            DependencyProperty.Register("Today",
                typeof(UtcTime?),
            typeof(DateBox));

        public static readonly DependencyProperty PlaceToggleButtonAtLeftProperty =
            DependencyProperty.Register("PlaceToggleButtonAtLeft",
                                        typeof(bool),
                                        typeof(DateBox));

        public static readonly DependencyProperty ToggleButtonStyleProperty =
            DependencyProperty.Register(nameof(ToggleButtonStyle),
                                        typeof(Style),
                                        typeof(DateBox));

        public static readonly DependencyProperty ToggleButtonImageSourceProperty =
            DependencyProperty.Register("ToggleButtonImageSource",
                                        typeof(ImageSource),
                                        typeof(DateBox),
                                        new UIPropertyMetadata());

        public static readonly DependencyProperty IsToggleButtonVisibleProperty =
            DependencyProperty.Register("IsToggleButtonVisible",
                typeof(bool),
                typeof(DateBox),
                new PropertyMetadata(true));

        public static readonly DependencyProperty IsToggleButtonTabStopProperty =
            DependencyProperty.Register("IsToggleButtonTabStop",
                typeof(bool),
                typeof(DateBox),
                new PropertyMetadata(true));

        /// <summary>
        /// Given as an array so several placements can be listed; the type converter below lets
        /// XAML supply them as a string.
        /// </summary>
        public static readonly DependencyProperty PopUpPlacementProperty =
          DependencyProperty.Register(nameof(PopUpPlacement), typeof(SpeechBubblePlacement[]),
            typeof(DateBox), new PropertyMetadata(null));

        /// <summary>
        /// These AddOwner registrations share the DateSelector properties and event with this
        /// control.
        /// </summary>
        public static readonly DependencyProperty SpecialDatesProperty =
            DateSelector.SpecialDatesProperty.AddOwner(typeof(DateBox));

        public static readonly DependencyProperty AddonProperty =
          DateSelector.AddonProperty.AddOwner(typeof(DateBox));

        public static readonly DependencyProperty AddonTemplateProperty =
          DateSelector.AddonTemplateProperty.AddOwner(typeof(DateBox));

        public static readonly RoutedEvent PreviewSelectedEvent =
          DateSelector.PreviewSelectedEvent.AddOwner(typeof(DateBox));

        /// <summary>
        /// The order matters here: the state object must exist before its binding is created, and
        /// the binding must be attached before anything can set IsInvalidState.
        /// </summary>
        public DateBox()
        {
            _internalState = new ControlInternalState();
            _bindingForValidation = ControlInternalState.CreateBinding(_internalState);
            SetBinding(InvalidStateHolderProperty, _bindingForValidation);
            CommandBindings.Add(new CommandBinding(
                SetDateTextCommand, SelectDateTextCommandExecuted));
        }

        public UtcTime? Today
        {
            get { return (UtcTime?)GetValue(TodayProperty); }
            set { SetValue(TodayProperty, value); }
        }

        public bool ShowWatermark
        {
            get { return (bool)GetValue(ShowWatermarkProperty); }
            set { SetValue(ShowWatermarkProperty, value); }
        }

        public Style TextBoxStyle
        {
            get { return (Style)GetValue(TextBoxStyleProperty); }
            set { SetValue(TextBoxStyleProperty, value); }
        }

        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        public Style WaterMarkTextBlockStyle
        {
            get { return (Style)GetValue(WaterMarkTextBlockStyleProperty); }
            set { SetValue(WaterMarkTextBlockStyleProperty, value); }
        }

        public CompositeDate SelectedDate
        {
            get { return (CompositeDate)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        public Range<UtcTime> VisibleRange
        {
            get { return (Range<UtcTime>)GetValue(VisibleRangeProperty); }
            set { SetValue(VisibleRangeProperty, value); }
        }

        public IEnumerable<UtcTime> BlackoutDates
        {
            get { return (IEnumerable<UtcTime>)GetValue(BlackoutDatesProperty); }
            set { SetValue(BlackoutDatesProperty, value); }
        }

        public UtcTime? MinimumDate
        {
            get { return (UtcTime?)GetValue(MinimumDateProperty); }
            set { SetValue(MinimumDateProperty, value); }
        }

        public UtcTime? MaximumDate
        {
            get { return (UtcTime?)GetValue(MaximumDateProperty); }
            set { SetValue(MaximumDateProperty, value); }
        }

        public CultureInfo Culture
        {
            get { return (CultureInfo)GetValue(CultureProperty); }
            set { SetValue(CultureProperty, value); }
        }

        public UtcTime? DefaultDate
        {
            get { return (UtcTime?)GetValue(DefaultDateProperty); }
            set { SetValue(DefaultDateProperty, value); }
        }

        public bool IsCalendarOpened
        {
            get { return (bool)GetValue(IsCalendarOpenedProperty); }
            set { SetValue(IsCalendarOpenedProperty, value); }
        }

        public bool PlaceToggleButtonAtLeft
        {
            get { return (bool)GetValue(PlaceToggleButtonAtLeftProperty); }
            set { SetValue(PlaceToggleButtonAtLeftProperty, value); }
        }

        public Style ToggleButtonStyle
        {
            get { return (Style)GetValue(ToggleButtonStyleProperty); }

            set { SetValue(ToggleButtonStyleProperty, value); }
        }

        public ImageSource ToggleButtonImageSource
        {
            get { return (ImageSource)GetValue(ToggleButtonImageSourceProperty); }

            set { SetValue(ToggleButtonImageSourceProperty, value); }
        }

        public bool IsToggleButtonVisible
        {
            get { return (bool)GetValue(IsToggleButtonVisibleProperty); }

            set { SetValue(IsToggleButtonVisibleProperty, value); }
        }

        public bool IsToggleButtonTabStop
        {
            get { return (bool)GetValue(IsToggleButtonTabStopProperty); }
            set { SetValue(IsToggleButtonTabStopProperty, value); }
        }

        /// <summary>
        /// Lets XAML supply the placements as text instead of an array element.
        /// </summary>
        [TypeConverter(typeof(SpeechBubblePlacementConverter))]
        public SpeechBubblePlacement[] PopUpPlacement
        {
            get => (SpeechBubblePlacement[])GetValue(PopUpPlacementProperty);
            set => SetValue(PopUpPlacementProperty, value);
        }

        public Dictionary<UtcTime, ResourceKey> SpecialDates
        {
            get => (Dictionary<UtcTime, ResourceKey>)GetValue(SpecialDatesProperty);
            set => SetValue(SpecialDatesProperty, value);
        }

        public DataTemplate AddonTemplate
        {
            get => (DataTemplate)GetValue(AddonTemplateProperty);
            set => SetValue(AddonTemplateProperty, value);
        }

        public object Addon
        {
            get => GetValue(AddonProperty);
            set => SetValue(AddonProperty, value);
        }

        /// <summary>
        /// The accessors are asymmetric. The setter writes the internal state object, but the
        /// getter reads Validation.HasError on this control, so the value read back comes from WPF
        /// validation rather than directly from the last value set.
        /// </summary>
        internal bool IsInvalidState
        {
            get => (bool)GetValue(Validation.HasErrorProperty);
            set => _internalState.IsInvalid = value;
        }

        /// <summary>
        /// Internal, so outside code drives the control through SelectedDate and only the template
        /// and this class work with the raw text.
        /// </summary>
        internal string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private DateSelector DateSelector { get; set; }

        private Popup CalendarPopup { get; set; }

        static DateBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateBox), new FrameworkPropertyMetadata(typeof(DateBox)));
        }

        /// <summary>
        /// The handlers below are attached only when both the popup and the text-box parts are
        /// found.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (Template == null)
            {
                return;
            }

            CalendarPopup = Template.FindName(PartPopup, this) as Popup;
            if (CalendarPopup != null)
            {
                // Marks every mouse-down inside the popup as handled, so the event stops routing
                // there.
                CalendarPopup.MouseDown += HandleMouseEvents;
                // The selector is resolved through the popup's own name scope rather than the
                // template's name scope.
                DateSelector = CalendarPopup.FindName(PartDateSelector) as DateSelector;

                if (Template.FindName(PartTextbox, this) is TextBoxBase textBox)
                {
                    // Selecting all text on focus lets a typed date replace the old one in a
                    // single step.
                    Interaction.GetBehaviors(textBox).Add(new SelectAllTextOnFocusBehavior());
                    textBox.PreviewMouseUp += TextBoxPreviewMouseUp;
                    textBox.GotFocus += TextBoxGotFocus;
                    textBox.PreviewKeyDown += TextBoxPreviewKeyDown;
                    textBox.LostKeyboardFocus += TextBoxLostFocus;
                }
            }
        }

        /// <summary>
        /// Without a toggle button, Return is the keyboard way to open or close the popup. Each
        /// press flips IsCalendarOpened.
        /// </summary>
        protected void TextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsToggleButtonVisible && e.Key == Key.Return)
            {
                IsCalendarOpened = !IsCalendarOpened;
            }
        }

        /// <summary>
        /// Finishes a mouse open. The click that focuses the box is skipped by TextBoxGotFocus
        /// because the button is still down. On release the box is focused, so this handler opens
        /// the popup.
        /// </summary>
        protected void TextBoxPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var textBox = (TextBox)sender;
            if (!IsToggleButtonVisible && e.ChangedButton == MouseButton.Left && textBox.IsFocused)
            {
                IsCalendarOpened = true;
            }
        }

        /// <summary>
        /// Keyboard focus, for example from Tab, opens the popup right away. Focus gained with a
        /// mouse button held down is left to TextBoxPreviewMouseUp.
        /// </summary>
        protected void TextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            if (IsToggleButtonVisible)
            {
                return;
            }

            if (Mouse.LeftButton == MouseButtonState.Pressed || Mouse.RightButton == MouseButtonState.Pressed)
            {
                return;
            }

            IsCalendarOpened = true;
        }

        /// <summary>
        /// Closes the popup when focus leaves the text box, unless focus moved into the popup
        /// itself, as when the user clicks inside the selector.
        /// </summary>
        protected void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (IsToggleButtonVisible)
            {
                return;
            }

            var focusedElement = Keyboard.FocusedElement as FrameworkElement;
            // CalendarPopup is not null here, because this handler is attached only after the
            // popup part was found.
            if (focusedElement != null && CalendarPopup.IsParentOf(focusedElement))
            {
                return;
            }

            IsCalendarOpened = false;
        }

        /// <summary>
        /// Escape or Tab anywhere in the control closes the popup. The base handler runs first.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Escape || e.Key == Key.Tab)
            {
                IsCalendarOpened = false;
            }
        }

        private static void IsCalendarOpenedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dateBox = d as DateBox;
            var newValue = (bool)e.NewValue;

            if (dateBox != null && newValue)
            {
                dateBox.UpdateDisplayDate();
            }

            if (dateBox != null && !newValue && dateBox.DateSelector != null)
            {
                // Clearing VisibleRange makes UpdateDisplayDate find it null on the next open and
                // reset DisplayDate.
                dateBox.DateSelector.VisibleRange = null;
            }
        }

        /// <summary>
        /// Detaches from the old popup before a new template is applied and OnApplyTemplate hooks
        /// the new one.
        /// </summary>
        protected override void OnTemplateChanged(ControlTemplate oldTemplate, ControlTemplate newTemplate)
        {
            if (CalendarPopup != null)
            {
                CalendarPopup.MouseDown -= HandleMouseEvents;
            }
        }

        private static void HandleMouseEvents(object sender, MouseEventArgs args)
        {
            args.Handled = true;
        }

        private static void BlackoutDatesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dateBox = d as DateBox;
            dateBox?.ValidateDate();
        }

        private static void MinMaxRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dateBox = d as DateBox;
            dateBox?.ValidateDate();
        }

        private static void CulturePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dateBox = d as DateBox;
            dateBox?.OnCultureChanged();
        }

        /// <summary>
        /// Null falls back to CurrentUICulture, so the parser always receives a culture object.
        /// </summary>
        private static object CulturePropertyCoerce(DependencyObject d, object baseValue)
        {
            return baseValue ?? CultureInfo.CurrentUICulture;
        }

        private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dateBox = d as DateBox;
            dateBox?.OnTextChanged();
        }

        private static void SelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dateBox = d as DateBox;
            dateBox?.OnSelectedDateChanged();
        }

        /// <summary>
        /// A null parameter leaves Text unchanged, but the popup still closes.
        /// </summary>
        private void SelectDateTextCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var dateText = e.Parameter;
            if (dateText != null)
            {
                Text = dateText.ToString();
            }
            IsCalendarOpened = false;
        }

        /// <summary>
        /// A new culture can change how the same text parses, so the text is reparsed.
        /// </summary>
        private void OnCultureChanged()
        {
            OnTextChanged();
        }

        /// <summary>
        /// Worked example: typed text parses, so SelectedDate is replaced. SelectedDateChanged then
        /// writes the date's string into Text and validates. That nested TextChanged hits the guard
        /// and returns. The final sync leaves Text in the normalized form of SelectedDate rather
        /// than as the user typed it.
        /// </summary>
        private void OnTextChanged()
        {
            if (IsFieldsSynchronization())
            {
                return;
            }

            if (_brokenDateParser.TryParse(Text, GetDefaultDate(), Culture, out UtcTime date))
            {
                SelectedDate = new CompositeDate(date);
            }
            else
            {
                // Unparsable text is stored in the CompositeDate instead of clearing the
                // selection, so the user's input is not lost.
                SelectedDate = new CompositeDate(Text);
            }

            TrySyncTextWithSelectedDateWithoutValidate();
        }

        /// <summary>
        /// True when Text already equals SelectedDate's string form. This stops the Text and
        /// SelectedDate callbacks from triggering each other without end.
        /// </summary>
        private bool IsFieldsSynchronization()
        {
            return Text == SelectedDate.ToStringRepresentation();
        }

        /// <summary>
        /// Takes the date part of UtcNow, so the fallback has no time of day.
        /// </summary>
        private UtcTime GetDefaultDate()
        {
            return DefaultDate ?? UtcTime.UtcNow.Date;
        }

        /// <summary>
        /// A change from a binding or from the selector rewrites the text and then rechecks the
        /// range and blackout rules.
        /// </summary>
        private void OnSelectedDateChanged()
        {
            TrySyncTextWithComplexValueAndValidate();
        }

        /// <summary>
        /// Runs unconditionally. Writing Text raises TextChanged, which returns at the guard
        /// because the strings match.
        /// </summary>
        private void TrySyncTextWithSelectedDateWithoutValidate()
        {
            Text = SelectedDate.ToStringRepresentation();
        }

        /// <summary>
        /// Text is synced before validation, so it already shows the new date when the invalid
        /// state is set.
        /// </summary>
        private void TrySyncTextWithComplexValueAndValidate()
        {
            TrySyncTextWithSelectedDateWithoutValidate();
            ValidateDate();
        }

        /// <summary>
        /// Chooses the selected date, or else DefaultDate, or else today, as the month the popup
        /// shows when it opens.
        /// </summary>
        private void UpdateDisplayDate()
        {
            UtcTime displayDate = SelectedDate.Date ?? GetDefaultDate();

            if (DateSelector != null)
            {
                if (DateSelector.VisibleRange == null)
                {
                    // When VisibleRange has been cleared on close, DisplayDate is first set to
                    // null so the next assignment always moves from null to the date.
                    DateSelector.DisplayDate = null;
                }

                DateSelector.DisplayDate = displayDate;
            }
        }

        /// <summary>
        /// A missing date makes both checks return false, so free text that does not parse never
        /// counts as invalid here.
        /// </summary>
        private void ValidateDate()
        {
            IsInvalidState = IsDateOutMinMaxRange() || IsBlackoutDate();
        }

        /// <summary>
        /// Example with bounds 1 Mar to 31 Mar: 20 Feb fails the minimum check and the maximum
        /// check is skipped; 5 Apr passes the minimum check and fails the maximum check; 15 Mar
        /// passes both.
        /// </summary>
        private bool IsDateOutMinMaxRange()
        {
            bool dateOutMinMaxRange = false;
            if (!SelectedDate.Date.HasValue)
            {
                return false;
            }

            if (MinimumDate != null && MinimumDate != UtcTime.Undefined )
            {
                dateOutMinMaxRange = SelectedDate.Date < MinimumDate.Value;
            }

            if (MaximumDate != null && !dateOutMinMaxRange && MaximumDate != UtcTime.Undefined)
            {
                dateOutMinMaxRange = SelectedDate.Date > MaximumDate.Value;
            }

            return dateOutMinMaxRange;
        }

        /// <summary>
        /// Matching uses UtcTime equality on the selected date, so an entry matches only if it
        /// equals that value exactly. A null sequence means there are no blackout dates.
        /// </summary>
        private bool IsBlackoutDate()
        {
            if (!SelectedDate.Date.HasValue || BlackoutDates == null)
            {
                return false;
            }

            return BlackoutDates.Contains(SelectedDate.Date.Value);
        }
    }
}
