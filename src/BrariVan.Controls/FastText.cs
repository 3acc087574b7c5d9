using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Globalization;
using System;
using System.ComponentModel;
using System.Linq;

namespace BrariVan.Controls
{
	/// <summary>
	/// Provides a light-weight and very performance efficient text rendering option.
	/// </summary>
	public class FastText : FrameworkElement
	{
		#region Private Variable

		/// <summary>
		/// Starts true so the first measure or render builds the text. This one flag guards both
		/// caches below.
		/// </summary>
		private bool _invalid = true;

		#endregion

		static FastText()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(FastText),
				new FrameworkPropertyMetadata(typeof(FastText)));
		}

		#region Public Properties
		/// <summary>
		/// Text that is to be rendered
		/// </summary>
		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(FastText),
			new FrameworkPropertyMetadata(String.Empty,
			FrameworkPropertyMetadataOptions.AffectsMeasure |
			FrameworkPropertyMetadataOptions.AffectsArrange |
			FrameworkPropertyMetadataOptions.AffectsRender, InvalidateText));

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// Font family to be used for rendering the text
		/// </summary>
		public static readonly DependencyProperty FontFamilyProperty =
			TextElement.FontFamilyProperty.AddOwner(typeof(FastText));

		/// <summary>
		/// Font size to be used for rendering the text
		/// </summary>
		[TypeConverter(typeof(FontSizeConverter))]
		public double FontSize
		{
			get { return (double)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}

		public static readonly DependencyProperty FontSizeProperty =
			TextElement.FontSizeProperty.AddOwner(typeof(FastText));

		/// <summary>
		/// Foreground of the text
		/// </summary>
		public Brush Foreground
		{
			get { return (Brush)GetValue(ForegroundProperty); }
			set { SetValue(ForegroundProperty, value); }
		}

		public static readonly DependencyProperty FontStretchProperty =
			TextElement.FontStretchProperty.AddOwner(typeof(FastText));

		public static readonly DependencyProperty FontStyleProperty =
			TextElement.FontStyleProperty.AddOwner(typeof(FastText));

		public static readonly DependencyProperty FontWeightProperty =
			TextElement.FontWeightProperty.AddOwner(typeof(FastText));

		public static readonly DependencyProperty ForegroundProperty =
			TextElement.ForegroundProperty.AddOwner(typeof(FastText));

		#endregion

		/// <summary>
		/// Font family used for rendering the the text.
		/// </summary>
		public FontFamily FontFamily
		{
			get { return (FontFamily)GetValue(FontFamilyProperty); }
			set { SetValue(FontFamilyProperty, value); }
		}

		/// <summary>
		/// Font style used for the text
		/// </summary>
		public FontStyle FontStyle
		{
			get { return (FontStyle)GetValue(FontStyleProperty); }
			set { SetValue(FontStyleProperty, value); }
		}

		/// <summary>
		/// Font weight used for the text
		/// </summary>
		public FontWeight FontWeight
		{
			get { return (FontWeight)GetValue(FontWeightProperty); }
			set { SetValue(FontWeightProperty, value); }
		}

		/// <summary>
		/// Font stretch used for the text
		/// </summary>
		public FontStretch FontStretch
		{
			get { return (FontStretch)GetValue(FontStretchProperty); }
			set { SetValue(FontStretchProperty, value); }
		}

		#region Private Properties
		/// <summary>
		/// Formatted text that is generated.
		/// </summary>
		private FormattedText FormattedText
		{
			get
			{
				if (_invalid)
				{
					_formattedText = GetText();
					_invalid = false;
				}
				return _formattedText;
			}
		}
		private FormattedText _formattedText;

		/// <summary>
		/// Size of the text
		/// </summary>
		private Size TextSize
		{
			get
			{
				if (_invalid)
				{
					// Reading FormattedText here may rebuild the text and clear the flag first.
					// The size then comes from that newly built text.
					_textSize = new Size(FormattedText.Width, FormattedText.Height);
					_invalid = false;
				}
				return _textSize;
			}
		}
		private Size _textSize;
		#endregion

		/// <summary>
		/// Callback to render the drawing context
		/// </summary>
		/// <param name="drawingContext">Drawing Context</param>
		protected override void OnRender(DrawingContext drawingContext)
		{
			// The text is drawn at the element's origin.
			drawingContext.DrawText(FormattedText, new Point());
		}

		/// <summary>
		/// Calculates and returns the measured available size.
		/// </summary>
		/// <param name="availableSize">Available size</param>
		/// <returns>Measured available size</returns>
		protected override Size MeasureOverride(Size availableSize)
		{
			// The available size is ignored and the element always asks for the full text size, so
			// there is no wrapping or trimming.
			return TextSize;
		}

		/// <summary>
		/// Arranges the control based on the passed final size.
		/// </summary>
		/// <param name="finalSize">Final size based on parent's layout and measure pass</param>
		/// <returns>Final size</returns>
		protected override Size ArrangeOverride(Size finalSize)
		{
			// Returns the text size rather than finalSize, so the element does not grow to fill
			// extra space.
			return TextSize;
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			// A change rebuilds the cached text only if its property is in InvalidatingProperties
			// or has a callback that calls Invalidate. The font properties are in InvalidatingProperties.
			if (InvalidatingProperties.Contains(e.Property))
			{
				// The flag is set during the property change itself, before the deferred measure
				// and render passes read the cache.
				Invalidate();
			}
		}

		private static readonly DependencyProperty[] InvalidatingProperties = { TextProperty, ForegroundProperty,
			FontSizeProperty, FontFamilyProperty, FontStyleProperty, FontWeightProperty, FontStretchProperty };

		private static void InvalidateText(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((FastText)d).Invalidate();
		}

		#region Private methods

		/// <summary>
		/// The culture is fixed, so the element's Language property does not affect shaping or
		/// number substitution.
		/// </summary>
		private static readonly CultureInfo DefaultCultureInfo = CultureInfo.GetCultureInfo("en-us");

		/// <summary>
		/// Gets the Formatted Text
		/// </summary>
		/// <returns>Formatted text used for rendering the contents of the FastText</returns>
		private FormattedText GetText()
		{
			// A null Text renders as empty, and the flow direction is always left to right.
			return new FormattedText(Text ?? String.Empty, DefaultCultureInfo, FlowDirection.LeftToRight,
				new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground);
		}

		private void Invalidate()
		{
			_invalid = true;
		}

		#endregion
	}
}
