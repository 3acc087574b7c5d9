/*
 * Lets a user type a nullable decimal amount into a templated TextBox and keeps three views of it
 * in step: the bound Value, a formatted TextInternal mirrored into the read-only Text, and
 * LiveAmount, a pair of parsed number and raw text. A new Value is clamped and rounded by
 * NormalizeValue, then formatted by TryFormatValue into TextInternal. A new TextInternal is parsed
 * back into Value by OnTextChanged. Keystrokes in the inner TextBox flow through
 * ExecuteLiveAmountUpdateOnInput into LiveAmount. The _updating and _executingLiveAmountUpdate
 * flags stop these paths from feeding back into each other. IsInvalidState combines an internal
 * parse state, an externally set state and Validation.HasError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BrariVan.Controls.AmountBox
{
    /// <summary>
    /// The template should supply a TextBox named PART_TextBox. Without one, Value and Text still
    /// stay in step, but live input, continuous validation and truncation are never wired up.
    /// </summary>
    [TemplatePart(Name = PartTextBox, Type = typeof(TextBox))]
    public class AmountBox : Control
    {
        #region Dependency properties
        #region Rounding
        /// <summary>
        /// Used by every Math.Round and format call here. With AwayFromZero, 2.345 at two decimals
        /// becomes 2.35, where ToEven would give 2.34.
        /// </summary>
        public static readonly DependencyProperty RoundingProperty =
            DependencyProperty.Register(
                "Rounding",
                typeof(MidpointRounding),
                typeof(AmountBox),
                new PropertyMetadata(MidpointRounding.AwayFromZero));
        #endregion

        #region Value
        /// <summary>
        /// Binds two-way by default, so a bound source receives the clamped and rounded value that
        /// ValueChanged writes back.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                "Value",
                typeof(decimal?),
                typeof(AmountBox),
                new FrameworkPropertyMetadata(
                    null,
                    ValueChanged)
                {
                    BindsTwoWayByDefault = true
                });
        #endregion

        #region DecimalsCount
        /// <summary>
        /// Null or negative means "not set". Rounding in NormalizeValue and
        /// OnTextTruncateForDecimalsCount then does not happen, and formatting falls back to
        /// DefaultDecimalsCountValue.
        /// </summary>
        public static readonly DependencyProperty DecimalsCountProperty =
            DependencyProperty.Register(
                "DecimalsCount",
                typeof(int?),
                typeof(AmountBox),
                new PropertyMetadata(null, DeciamlsCountChanged));
        #endregion

        #region MinimumValue
        /// <summary>
        /// Defaults to zero, so negative input is refused by the parser and clamped away unless
        /// this is set below zero.
        /// </summary>
        public static readonly DependencyProperty MinimumValueProperty =
            DependencyProperty.Register(
                "MinimumValue",
                typeof(decimal),
                typeof(AmountBox),
                new PropertyMetadata(decimal.Zero, MinimumValueChanged));
        #endregion

        #region MaximumValue
        /// <summary>
        /// Null means no upper bound.
        /// </summary>
        public static readonly DependencyProperty MaximumValueProperty =
            DependencyProperty.Register(
                "MaximumValue",
                typeof(decimal?),
                typeof(AmountBox),
                new PropertyMetadata(null, MaximumValueChanged));
        #endregion

        #region TextPropertyKey
        /// <summary>
        /// Text is read-only to callers. Only this class sets it, always by copying TextInternal or
        /// by clearing it.
        /// </summary>
        public static readonly DependencyPropertyKey TextPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "Text",
                typeof(string),
                typeof(AmountBox),
                new PropertyMetadata(null));
        #endregion
        #region AppliedSuffix
        public static readonly DependencyPropertyKey AppliedSuffixPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "AppliedSuffix",
                typeof(string),
                typeof(AmountBox),
                new PropertyMetadata(null));
        #endregion

        #region Text
        public static readonly DependencyProperty TextProperty = TextPropertyKey.DependencyProperty;
        #endregion

        #region TextInternal
        /// <summary>
        /// Holds the text that is parsed into Value and overwritten with formatted output. Each
        /// change runs OnTextChanged unless _updating is set.
        /// </summary>
        public static readonly DependencyProperty TextInternalProperty =
            DependencyProperty.Register(
                "TextInternal",
                typeof(string),
                typeof(AmountBox),
                new PropertyMetadata(null, TextInternalChanged));
        #endregion

        #region TextBoxStyle
        public static readonly DependencyProperty TextBoxStyleProperty =
            DependencyProperty.Register(
                "TextBoxStyle",
                typeof(Style),
                typeof(AmountBox));
        #endregion

        #region Watermark
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register(
                "Watermark",
                typeof(string),
                typeof(AmountBox),
                new PropertyMetadata(null));
        #endregion

        #region ShowWatermark
        public static readonly DependencyProperty ShowWatermarkProperty =
            DependencyProperty.Register(
                "ShowWatermark",
                typeof(bool),
                typeof(AmountBox),
                new PropertyMetadata(true));
        #endregion

        #region WaterMarkTextBlockStyle
        public static readonly DependencyProperty WaterMarkTextBlockStyleProperty =
            DependencyProperty.Register(
                "WaterMarkTextBlockStyle",
                typeof(Style),
                typeof(AmountBox));
        #endregion

        #region IgnoredSuffixes
        /// <summary>
        /// Each character of this string, ignoring spaces, commas and semicolons, becomes a
        /// one-letter suffix that the parser and short formatter accept.
        /// </summary>
        public static readonly DependencyProperty IgnoredSuffixesProperty =
            DependencyProperty.Register(
                "IgnoredSuffixes",
                typeof(string),
                typeof(AmountBox),
                new PropertyMetadata(null, IgnoredSuffixesChanged));
        #endregion

        #region AppliedSuffix
        public static readonly DependencyProperty AppliedSuffixProperty = AppliedSuffixPropertyKey.DependencyProperty;
        #endregion

        #region ContinuousValidation
        /// <summary>
        /// When true, every TextBox edit re-runs OnTextValidate and updates the internal invalid
        /// flag as the user types.
        /// </summary>
        public static readonly DependencyProperty ContinuousValidationProperty =
            DependencyProperty.Register(
                "ContinuousValidation",
                typeof(bool),
                typeof(AmountBox),
                new PropertyMetadata(false));
        #endregion
        #region ContinuousTruncate
        /// <summary>
        /// When true, every TextBox edit that is not part of a LiveAmount update may rewrite the
        /// text to at most DecimalsCount decimals.
        /// </summary>
        public static readonly DependencyProperty ContinuousTruncateProperty =
            DependencyProperty.Register(
                "ContinuousTruncate",
                typeof(bool),
                typeof(AmountBox),
                new PropertyMetadata(false));
        #endregion

        #region IsInvalidState
        /// <summary>
        /// The change callback does nothing. CoerceIsInvalidState records the requested value as
        /// external state and returns the combined state instead.
        /// </summary>
        public static readonly DependencyProperty IsInvalidStateProperty =
            DependencyProperty.Register(
                "IsInvalidState",
                typeof(bool),
                typeof(AmountBox),
                new PropertyMetadata(
                    false,
                    (a, b) =>
                    {
                    },
                    CoerceIsInvalidState));
        #endregion

        #region AmountFormat
        /// <summary>
        /// Picks ToLongString or ToRoundedShortString in TryFormatValue. A change reformats the
        /// current Value.
        /// </summary>
        public static readonly DependencyProperty AmountFormatProperty =
            DependencyProperty.Register("AmountFormat", 
                typeof(AmountFormat),
                typeof(AmountBox),
                new PropertyMetadata(AmountFormat.Long, AmountFormatChanged));
        #endregion
        #region DecimalFormat
        /// <summary>
        /// Passed straight to the formatting helpers. A change reformats the current Value.
        /// </summary>
        public static readonly DependencyProperty DecimalFormatProperty =
            DependencyProperty.Register("DecimalFormat",
                typeof(string),
                typeof(AmountBox),
                new PropertyMetadata("#,0", DecimalFormatChanged));
        #endregion

        #region LiveAmount
        /// <summary>
        /// Every set is coerced by CoerceLiveAmount so the number and raw text agree. External sets
        /// then push the raw text into TextInternal.
        /// </summary>
        public static readonly DependencyProperty LiveAmountProperty =
            DependencyProperty.Register("LiveAmount",
                typeof(CompositeAmount),
                typeof(AmountBox),
                new PropertyMetadata(default(CompositeAmount), OnLiveAmountChanged, CoerceLiveAmount));
        #endregion

        #region CharacterCasingProperty
        /// <summary>
        /// Reuses TextBox's registered properties and their metadata rather than registering new
        /// ones.
        /// </summary>
        public static readonly DependencyProperty CharacterCasingProperty = TextBox.CharacterCasingProperty.AddOwner(typeof(AmountBox));
        #endregion
        #region TextAlignmentProperty
        public static readonly DependencyProperty TextAlignmentProperty = TextBox.TextAlignmentProperty.AddOwner(typeof(AmountBox));
        #endregion
        #endregion

        #region Private dependency properties

        /// <summary>
        /// Bound to _internalState in the constructor. Each new value delivered through that
        /// binding recoerces IsInvalidState, except while CoerceIsInvalidState is itself updating.
        /// </summary>
        private static readonly DependencyProperty InvalidStateHolderProperty =
            DependencyProperty.Register(
                "InvalidStateHolder", 
                typeof(bool), 
                typeof(AmountBox),
                new PropertyMetadata(
                    false,
                    (d, e) =>
                    {
                        AmountBox box;
                        if (TryGetInstance(d, out box) && !box._updatingExternalState)
                            box.CoerceValue(IsInvalidStateProperty);
                    }));
        /// <summary>
        /// Carries _externalState through a binding but has no change callback, so a change here
        /// does not recoerce IsInvalidState by itself.
        /// </summary>
        private static readonly DependencyProperty InvalidExternalStateHolderProperty =
            DependencyProperty.Register(
                "InvalidExternalStateHolder", 
                typeof(bool), 
                typeof(AmountBox));
        #endregion

        #region Fields
        /// <summary>
        /// Invalid flag owned by the parsing and validation code. It is set true for unparseable or
        /// out-of-range text and cleared on success or empty text.
        /// </summary>
        private readonly ControlInternalState _internalState;
        /// <summary>
        /// Invalid flag set only by CoerceIsInvalidState from the value a caller assigns to
        /// IsInvalidState.
        /// </summary>
        private readonly ControlInternalState _externalState;

        /// <summary>
        /// True while OnValueChanged writes TextInternal and Text, so the resulting
        /// TextInternalChanged does not parse the text back into Value.
        /// </summary>
        private volatile bool _updating;

        /// <summary>
        /// Null when IgnoredSuffixes is null or empty. Otherwise it holds distinct one-character
        /// strings.
        /// </summary>
        private IEnumerable<string> _ignoredSuffixesInternal;
        private TextBox _textBox;

        /// <summary>
        /// True while text and LiveAmount are being exchanged. Coercion and the change handler then
        /// pass values through unchanged, and OnTextChanged and OnTextValidate flag out-of-range
        /// text as invalid instead of clamping it.
        /// </summary>
        private bool _executingLiveAmountUpdate;
        /// <summary>
        /// Stops CoerceIsInvalidState from re-entering itself through SetCurrentValue and the
        /// state-holder callbacks.
        /// </summary>
        private bool _updatingExternalState;
        #endregion

        #region Constructor
        /// <summary>
        /// Points the default style key at this type so a theme style keyed on AmountBox supplies
        /// the template.
        /// </summary>
        static AmountBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(AmountBox),
                new FrameworkPropertyMetadata(typeof(AmountBox)));
        }
        /// <summary>
        /// Both state objects must exist before the bindings are created, since the bindings are
        /// built from them.
        /// </summary>
        public AmountBox()
        {
            _internalState = new ControlInternalState();
            _externalState = new ControlInternalState();

            Binding internalBinding = ControlInternalState.CreateBinding(_internalState);
            SetBinding(InvalidStateHolderProperty, internalBinding);

            Binding externalBinding = ControlInternalState.CreateBinding(_externalState);
            SetBinding(InvalidExternalStateHolderProperty, externalBinding);

            // A change in validation errors from bindings recoerces IsInvalidState, so HasError is
            // folded into the combined value.
            FrameworkElementExtensions.AddPropertyChangedHandler(this, Validation.HasErrorProperty, OnHasErrorChanged);
        }
        #endregion

        #region Properties

        public MidpointRounding Rounding
        {
            get { return (MidpointRounding)GetValue(RoundingProperty); }
            set { SetValue(RoundingProperty, value); }
        }

        public decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public CompositeAmount LiveAmount
        {
            get { return (CompositeAmount)GetValue(LiveAmountProperty); }
            set { SetValue(LiveAmountProperty, value); }
        }

        public int? DecimalsCount
        {
            get { return (int?)GetValue(DecimalsCountProperty); }
            set { SetValue(DecimalsCountProperty, value); }
        }

        public decimal MinimumValue
        {
            get { return (decimal)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }
        public decimal? MaximumValue
        {
            get { return (decimal?)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            private set { SetValue(TextPropertyKey, value); }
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

        public bool ShowWatermark
        {
            get { return (bool)GetValue(ShowWatermarkProperty); }
            set { SetValue(ShowWatermarkProperty, value); }
        }

        public Style WaterMarkTextBlockStyle
        {
            get { return (Style)GetValue(WaterMarkTextBlockStyleProperty); }
            set { SetValue(WaterMarkTextBlockStyleProperty, value); }
        }

        public string IgnoredSuffixes
        {
            get { return (string)GetValue(IgnoredSuffixesProperty); }
            set { SetValue(IgnoredSuffixesProperty, value); }
        }

        public string AppliedSuffix
        {
            get { return (string)GetValue(AppliedSuffixProperty); }
            private set { SetValue(AppliedSuffixPropertyKey, value); }
        }

        public bool ContinuousValidation
        {
            get { return (bool)GetValue(ContinuousValidationProperty); }
            set { SetValue(ContinuousValidationProperty, value); }
        }
        public bool ContinuousTruncate
        {
            get { return (bool)GetValue(ContinuousTruncateProperty); }
            set { SetValue(ContinuousTruncateProperty, value); }
        }

        /// <summary>
        /// The getter ignores the stored property value and ORs the three sources. For example,
        /// external false, internal true and HasError false reads as true.
        /// </summary>
        public bool IsInvalidState
        {
            get { return (_externalState.IsInvalid || _internalState.IsInvalid || (bool)GetValue(Validation.HasErrorProperty)); }
            set { SetValue(IsInvalidStateProperty, value); }
        }

        public AmountFormat AmountFormat
        {
            get { return (AmountFormat)GetValue(AmountFormatProperty); }
            set { SetValue(AmountFormatProperty, value); }
        }

        public string DecimalFormat
        {
            get { return (string)GetValue(DecimalFormatProperty); }
            set { SetValue(DecimalFormatProperty, value); }
        }

        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        public CharacterCasing CharacterCasing
        {
            get { return (CharacterCasing)GetValue(CharacterCasingProperty); }
            set { SetValue(CharacterCasingProperty, value); }
        }

        internal string TextInternal
        {
            get { return (string)GetValue(TextInternalProperty); }
            set { SetValue(TextInternalProperty, value); }
        }

        /// <summary>
        /// With DecimalsCount 2 this gives 2. With null or -1 it gives DefaultDecimalsCountValue,
        /// 19.
        /// </summary>
        private int DecimalsCountInternal => DecimalsCount != null && DecimalsCount >= 0 ? DecimalsCount ?? 0 : DefaultDecimalsCountValue;

        /// <summary>
        /// When the bounds are crossed they are swapped. Minimum 10 with maximum 5 gives an
        /// effective range of 5 to 10.
        /// </summary>
        private decimal MinimumValueInternal =>
            MaximumValue != null && MinimumValue > MaximumValue
                ? MaximumValue.Value
                : MinimumValue;

        /// <summary>
        /// Mirrors MinimumValueInternal. It stays null when MaximumValue is null, so there is then
        /// no upper clamp.
        /// </summary>
        private decimal? MaximumValueInternal =>
            MaximumValue != null && MinimumValue > MaximumValue
                ? MinimumValue
                : MaximumValue;

        /// <summary>
        /// Reads MinimumValue, not MinimumValueInternal, to decide whether the parser accepts a
        /// leading minus.
        /// </summary>
        private bool SupportNegativeAmount => MinimumValue < 0;
        #endregion

        #region Protected methods
        /// <summary>
        /// Looks up the named TextBox and subscribes to its TextChanged. The handler is added again
        /// each time a template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (Template == null)
                return;

            // SingleOrDefault throws if the template holds more than one TextBox with this name.
            _textBox =
                ViewUtilities.FindChildrenOfType<TextBox>(
                        this,
                        (i) =>
                        {
                            return i.Name == PartTextBox;
                        })
                    .SingleOrDefault();
            if (_textBox != null)
            {
                // The order matters. Validation runs first, then truncation runs in finally even
                // if validation throws, and last the edited text is published as LiveAmount.
                _textBox.TextChanged += (s, e) =>
                {
                    try
                    {
                        if (ContinuousValidation)
                            OnTextValidate(_textBox.Text);
                    }
                    finally
                    {
                        // Truncation is skipped during a LiveAmount update, so text written from
                        // LiveAmount is not cut short.
                        if (!_executingLiveAmountUpdate && ContinuousTruncate)
                            OnTextTruncateForDecimalsCount();
                    }

                    // Runs for every edit, whether or not the continuous options are on.
                    ExecuteLiveAmountUpdateOnInput();
                };
            }
        }
        #endregion

        #region Static methods

        private static bool TryGetInstance(DependencyObject dependencyObject, out AmountBox instance)
        {
            instance = dependencyObject as AmountBox;
            return instance != null;
        }

        /// <summary>
        /// Clearing the internal invalid flag first lets OnValueChanged overwrite any bad text.
        /// </summary>
        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AmountBox box;
            if (!TryGetInstance(d, out box))
                return;
            box._internalState.IsInvalid = false;

            // If clamping or rounding changes the value, writing it back re-enters this callback
            // once more with an equal value, and that pass formats the text. Example: with maximum
            // 100, a Value of 150 is reset to 100, and only 100 is shown.
            var normalizedValue = box.NormalizeValue(box.Value);
            if (normalizedValue != box.Value)
                box.Value = normalizedValue;
            else
                box.OnValueChanged();
        }

        /// <summary>
        /// Reformats Value into TextInternal, then parses that text back. Value therefore ends up
        /// as the number the reformatted text parses to.
        /// </summary>
        private static void DeciamlsCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AmountBox box;
            if (!TryGetInstance(d, out box))
                return;
            
            box.OnValueChanged();
            box.OnTextChanged();
        }

        /// <summary>
        /// Re-clamps the current Value against the new bound. For example, Value -5 becomes 0 when
        /// the minimum is raised to 0.
        /// </summary>
        private static void MinimumValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AmountBox box;
            if (!TryGetInstance(d, out box))
                return;

            var normalizedValue = box.NormalizeValue(box.Value);
            if (normalizedValue != box.Value)
                box.Value = normalizedValue;
            else
                box.OnValueChanged();
        }

        /// <summary>
        /// Re-clamps the current Value against the new bound. For example, Value 50 becomes 40 when
        /// the maximum is set to 40.
        /// </summary>
        private static void MaximumValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AmountBox box;
            if (!TryGetInstance(d, out box))
                return;

            var normalizedValue = box.NormalizeValue(box.Value);
            if (normalizedValue != box.Value)
                box.Value = normalizedValue;
            else
                box.OnValueChanged();
        }

        /// <summary>
        /// Parsing is skipped when the change came from OnValueChanged, because _updating is then
        /// set.
        /// </summary>
        private static void TextInternalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AmountBox box;
            if (!TryGetInstance(d, out box))
                return;

            box.OnTextChanged();
        }

        /// <summary>
        /// Only the text changes. Value is not renormalized.
        /// </summary>
        private static void AmountFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AmountBox box;
            if (!TryGetInstance(d, out box))
                return;

            box.OnValueChanged();
        }

        /// <summary>
        /// Hands the coerced value to the instance handler, which writes its raw text into
        /// TextInternal.
        /// </summary>
        private static void OnLiveAmountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AmountBox box;
            if (!TryGetInstance(d, out box))
                return;

            box.OnLiveAmountChanged((CompositeAmount)e.NewValue);
        }

        /// <summary>
        /// Passes the value through unchanged for anything that is not an AmountBox.
        /// </summary>
        private static object CoerceLiveAmount(DependencyObject d, object basevalue)
        {
            AmountBox box;
            if (!TryGetInstance(d, out box))
                return basevalue;

            return box.CoerceLiveAmount((CompositeAmount)basevalue);
        }

        /// <summary>
        /// An empty string clears the suffix set and returns without reparsing TextInternal.
        /// </summary>
        private static void IgnoredSuffixesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AmountBox box;
            if (!TryGetInstance(d, out box))
                return;

            if (string.IsNullOrEmpty(box.IgnoredSuffixes))
            {
                box._ignoredSuffixesInternal = null;
                return;
            }

            // For example, "k, m;b" splits into "k", "", "m", "b". Flattening to characters gives
            // "k", "m", "b". A multi-letter entry such as "mn" gives two suffixes, "m" and "n".
            box._ignoredSuffixesInternal =
                box.IgnoredSuffixes
                    .Split(new[] { ' ', ',', ';' })
                    .SelectMany(strs => strs, (strs, ch) => new string(ch, 1))
                    .Distinct()
                    .ToArray();
            // Reparses the current text, since a suffix that was unknown before may now parse.
            box.OnTextChanged();
        }

        /// <summary>
        /// Only the text is reformatted. Value stays as it is.
        /// </summary>
        private static void DecimalFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AmountBox box;
            if (!TryGetInstance(d, out box))
                return;

            box.OnValueChanged();
        }

        /// <summary>
        /// A coerce callback, so it runs on every set and every CoerceValue of IsInvalidState.
        /// </summary>
        private static object CoerceIsInvalidState(DependencyObject d, object basevalue)
        {
            AmountBox box;
            if (!TryGetInstance(d, out box) || box._updatingExternalState)
                return basevalue;

            // The flag is raised before SetCurrentValue, because that call coerces again and would
            // otherwise loop. The nested call returns the base value unchanged.
            box._updatingExternalState = true;
            box._externalState.IsInvalid = (bool)basevalue;
            box.SetCurrentValue(IsInvalidStateProperty, box.IsInvalidState);
            box._updatingExternalState = false;

            // Returns the combined state, so the stored value matches the getter.
            return box.IsInvalidState;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Skipped while CoerceIsInvalidState is running, because it already computes the combined
        /// value.
        /// </summary>
        private void OnHasErrorChanged(object sender, EventArgs e)
        {
            if (!_updatingExternalState)
                CoerceValue(IsInvalidStateProperty);
        }
        
        /// <summary>
        /// Pushes the current Value into TextInternal and Text.
        /// </summary>
        private void OnValueChanged()
        {
            // While the text is invalid it is left as typed, so the user's input is not replaced
            // by the last good value.
            if (_internalState.IsInvalid)
                return;

            string formattedText;
            var result = TryFormatValue(Value, out formattedText);
            // Raised before TextInternal is set, so the synchronous TextInternalChanged does not
            // reparse the text.
            _updating = true;
            try
            {
                // If formatting fails for an unknown AmountFormat, TextInternal keeps its old
                // content, but Text is still refreshed from it.
                if (result)
                    TextInternal = formattedText;

                Text = TextInternal;
            }
            finally
            {
                _updating = false;
            }
        }

        /// <summary>
        /// Parses the TextBox content and publishes it as LiveAmount. The number is null when the
        /// text does not parse, and the raw text is always the typed string.
        /// </summary>
        private void ExecuteLiveAmountUpdateOnInput()
        {
            if (_executingLiveAmountUpdate)
                return;

            _executingLiveAmountUpdate = true;

            CompositeAmount amount;
            decimal decimalValue;
            string appliedSuffix;
            // The applied suffix is discarded here. Only the number and raw text are published.
            if (AmountUtilities.TryParseDecimal(_textBox.Text, out decimalValue, out appliedSuffix, _ignoredSuffixesInternal, SupportNegativeAmount))
                amount = new CompositeAmount(decimalValue, _textBox.Text);
            else
                amount = new CompositeAmount(null, _textBox.Text);

            // SetCurrentValue keeps any binding on LiveAmount in place. The flag makes coercion
            // and the change handler pass the pair through without touching TextInternal.
            SetCurrentValue(LiveAmountProperty, amount);
            _executingLiveAmountUpdate = false;
        }

        /// <summary>
        /// Makes an externally supplied pair consistent. Both parts empty becomes (null, ""). Empty
        /// text with Value 5 becomes 5 plus 5 formatted to 19 decimals. Text that parses takes its
        /// number from the text and is reformatted. Text that does not parse keeps the text and
        /// drops any number.
        /// </summary>
        private CompositeAmount CoerceLiveAmount(CompositeAmount baseValue)
        {
            if (_executingLiveAmountUpdate)
                return baseValue;

            decimal decimalValue;
            string appliedSuffix;
            // Treats a null number with null or empty text as the canonical empty amount.
            if (string.IsNullOrEmpty(baseValue.RawText) && baseValue.Value == null)
                return new CompositeAmount(null, string.Empty);

            // Seeds the number from Value for the empty-text case. TryParseDecimal overwrites it
            // whenever RawText is present.
            decimalValue = baseValue.Value.GetValueOrDefault();
            if (string.IsNullOrEmpty(baseValue.RawText) || AmountUtilities.TryParseDecimal(baseValue.RawText, out decimalValue, out appliedSuffix, _ignoredSuffixesInternal, SupportNegativeAmount))
            {
                string rawText;
                // Formats with 19 decimals rather than DecimalsCount, so the raw text keeps the
                // full number. Null output from an unknown format becomes an empty string.
                TryFormatValue(decimalValue, out rawText, DefaultDecimalsCountValue);
                return new CompositeAmount(decimalValue, rawText ?? string.Empty);
            }

            // Keeps the text the user typed but clears the number, so the pair never claims a
            // value the text does not hold.
            if (baseValue.Value != null)
                return new CompositeAmount(null, baseValue.RawText);

            return baseValue;
        }

        /// <summary>
        /// Only sets coming from outside reach the text. During input the flag is already set and
        /// this returns at once.
        /// </summary>
        private void OnLiveAmountChanged(CompositeAmount newValue)
        {
            if (_executingLiveAmountUpdate)
                return;

            _executingLiveAmountUpdate = true;
            // With the flag raised, OnTextChanged and OnTextValidate mark out-of-range text as
            // invalid instead of clamping it.
            SetCurrentValue(TextInternalProperty, newValue.RawText);
            _executingLiveAmountUpdate = false;
        }

        /// <summary>
        /// Returns false with null text only for an AmountFormat other than Long or Short. A
        /// decimalsCount argument overrides DecimalsCountInternal.
        /// </summary>
        private bool TryFormatValue(decimal? value, out string formattedText, int? decimalsCount = default(int?))
        {
            // A null amount always formats as an empty string.
            if (value == null)
            {
                formattedText = string.Empty;
                return true;
            }

            switch(AmountFormat)
            {
                case AmountFormat.Long:
                    formattedText = AmountUtilities.ToLongString(value.Value, decimalsCount ?? DecimalsCountInternal, Rounding, DecimalFormat);
                    return true;
                case AmountFormat.Short:
                    formattedText = AmountUtilities.ToRoundedShortString(value.Value, decimalsCount ?? DecimalsCountInternal, Rounding, DecimalFormat, _ignoredSuffixesInternal);
                    return true;
                default:
                    formattedText = null;
                    return false;
            }
        }

        /// <summary>
        /// Parses TextInternal into Value, or marks the text invalid and mirrors it into Text
        /// unchanged.
        /// </summary>
        private void OnTextChanged()
        {
            // Ignores text that OnValueChanged is writing.
            if (_updating)
                return;

            // Empty text is a valid "no amount" and clears Value and the suffix.
            if (string.IsNullOrEmpty(TextInternal))
            {
                _internalState.IsInvalid = false;
                Value = null;
                AppliedSuffix = null;
                Text = string.Empty;
                return;
            }

            decimal value;
            string appliedSuffix;
            if (AmountUtilities.TryParseDecimal(TextInternal, out value, out appliedSuffix, _ignoredSuffixesInternal, SupportNegativeAmount))
            {
                AppliedSuffix = appliedSuffix;
                // During a LiveAmount update, out-of-range or over-precise text is kept and
                // flagged. For example, with maximum 100, "150" becomes invalid and Value is left
                // unchanged.
                if (_executingLiveAmountUpdate && value != NormalizeValue(value).GetValueOrDefault())
                {
                    _internalState.IsInvalid = true;
                    Text = TextInternal;
                    return;
                }

                var prevValue = Value;
                Value = value;
                _internalState.IsInvalid = false;

                // Setting an equal Value raises no change callback, so the text is reformatted
                // here directly.
                if (prevValue == Value)
                    OnValueChanged();
            }
            else
            {
                // Unparseable text keeps the previous Value and clears the suffix.
                _internalState.IsInvalid = true;
                Text = TextInternal;
                AppliedSuffix = null;
            }
        }

        /// <summary>
        /// Rewrites the TextBox when its number has more decimals than DecimalsCount allows, then
        /// restores the caret position.
        /// </summary>
        private void OnTextTruncateForDecimalsCount()
        {
            // Truncation applies only when DecimalsCount is set explicitly.
            if (_textBox == null || DecimalsCount == null)
                return;

            string appliedSuffix;
            decimal parsedValue;
            if (!AmountUtilities.TryParseDecimal(_textBox.Text, out parsedValue, out appliedSuffix, _ignoredSuffixesInternal, SupportNegativeAmount))
                return;

            // The text is left alone if Truncate returns the same number.
            var truncatedValue = AmountUtilities.Truncate(parsedValue, DecimalsCountInternal);
            if (truncatedValue == parsedValue)
                return;

            // Setting Text below raises TextChanged again and re-enters this method with the new
            // text.
            var caretIndex = _textBox.CaretIndex;
            var scrollToEnd = _textBox.Text.Length == caretIndex - 1;
            string text;
            // Keeps the style the user typed: long form when no suffix was parsed, short form when
            // one was.
            if (string.IsNullOrEmpty(appliedSuffix))
                text = AmountUtilities.ToLongString(truncatedValue, DecimalsCountInternal, Rounding, DecimalFormat);
            else
                text = AmountUtilities.ToRoundedShortString(truncatedValue, DecimalsCountInternal, Rounding, DecimalFormat, _ignoredSuffixesInternal);
            _textBox.Text = text;

            if (scrollToEnd)
                _textBox.ScrollToEnd();
            else
                _textBox.CaretIndex = caretIndex;
        }

        /// <summary>
        /// Sets the internal invalid flag for text being typed.
        /// </summary>
        private void OnTextValidate(string text)
        {
            // Empty text counts as valid.
            if (text == string.Empty)
            {
                _internalState.IsInvalid = false;
                return;
            }

            // Outside a LiveAmount update only the syntax is checked, so range and precision do
            // not affect the flag.
            if (!_executingLiveAmountUpdate)
            {
                _internalState.IsInvalid = (text != string.Empty) && !AmountUtilities.IsValid(text, _ignoredSuffixesInternal, SupportNegativeAmount);
                return;
            }

            string appliedSuffix;
            decimal value;
            if (!AmountUtilities.TryParseDecimal(text, out value, out appliedSuffix, _ignoredSuffixesInternal, SupportNegativeAmount))
            {
                _internalState.IsInvalid = true;
                return;
            }
            
            // During a LiveAmount update, text is invalid when clamping or rounding would change
            // it. For example, with DecimalsCount 2, "1.234" rounds to 1.23 and is flagged.
            _internalState.IsInvalid = value != NormalizeValue(value).GetValueOrDefault();
        }

        /// <summary>
        /// Clamps into the effective range, then rounds only when DecimalsCount is set. With range
        /// 0 to 100 and 2 decimals, 12.345 becomes 12.35, 123 becomes 100, and -3 becomes 0.
        /// </summary>
        private decimal? NormalizeValue(decimal? value)
        {
            if (value == null)
                return null;

            // The minimum is applied before the maximum. When the bounds are crossed, the swapped
            // internal bounds keep the result within both.
            var minimumValue = MinimumValueInternal;
            if (value < minimumValue)
                value = minimumValue;

            var maximumValue = MaximumValueInternal;
            if (maximumValue.HasValue && value > maximumValue)
                value = maximumValue.Value;

            // Without an explicit DecimalsCount the clamped value is returned unrounded.
            if (value == null || DecimalsCount == null)
                return value;

            // Uses DecimalsCountInternal, which equals DecimalsCount here because null was handled
            // above. A negative DecimalsCount falls back to 19.
            return Math.Round(value.Value, DecimalsCountInternal, Rounding);
        }
        #endregion

        #region Constants
        /// <summary>
        /// Must match the Name of the TextBox in the control template.
        /// </summary>
        private const string PartTextBox = "PART_TextBox";
        /// <summary>
        /// Used when DecimalsCount is unset and for LiveAmount raw text. Nineteen digits keeps
        /// fractional digits that fewer places would drop.
        /// </summary>
        private const int DefaultDecimalsCountValue = 19;
        #endregion
    }
}
