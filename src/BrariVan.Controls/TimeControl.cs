/*
 * A WPF control that edits a Time value through three string fields for hours, minutes and
 * seconds. Each field is coerced on the way in: text that is not an integer in range becomes
 * empty, and valid numbers are zero-padded to two digits. A change to any field rebuilds Value
 * from all three parsed fields, and a change to Value writes back each field whose number differs.
 * The _suspendValueUpdate flag is set while Value writes into the fields, so those writes do not
 * rebuild Value again. ShowSeconds has no callback here.
 */
namespace BrariVan.Controls
{
	#region Using Directives

	using System;
	using System.Reactive.Disposables;
	using System.Windows;
	using System.Windows.Controls;
	using Common.Times;

	#endregion

	public class TimeControl : Control
	{
		#region Constants and Fields

		public static readonly DependencyProperty ValueProperty;

		public static readonly DependencyProperty ShowSecondsProperty;

		public static readonly DependencyProperty HoursProperty;

		public static readonly DependencyProperty MinutesProperty;

		public static readonly DependencyProperty SecondsProperty;

		/// <summary>
		/// True only while ValueChanged is copying Value into the field properties;
		/// TimeFieldsChanged returns early during that window.
		/// </summary>
		private bool _suspendValueUpdate;

		#endregion

		#region Constructors and Destructors

		static TimeControl()
		{
			ValueProperty =
				DependencyProperty.Register(
					"Value",
					typeof(Time),
					typeof(TimeControl),
					new PropertyMetadata(ValueChanged));

			ShowSecondsProperty =
				DependencyProperty.Register(
					"ShowSeconds",
					typeof(bool),
					typeof(TimeControl),
					new PropertyMetadata(false));

			// WPF runs the coerce callback before the changed callback, so TimeFieldsChanged
			// always sees cleaned, padded text.
			HoursProperty =
				DependencyProperty.Register(
					"Hours",
					typeof(string),
					typeof(TimeControl),
					new PropertyMetadata(
						default(string),
						TimeFieldsChanged,
						CoerceHoursValue));

			MinutesProperty =
				DependencyProperty.Register(
					"Minutes",
					typeof(string),
					typeof(TimeControl),
					new PropertyMetadata(
						default(string),
						TimeFieldsChanged,
						CoerceMinutesValue));

			SecondsProperty =
				DependencyProperty.Register(
					"Seconds",
					typeof(string),
					typeof(TimeControl),
					new PropertyMetadata(
						default(string),
						TimeFieldsChanged,
						CoerceSecondsValue));

			// Points the default style lookup at this type, so a theme style keyed by TimeControl
			// supplies the template.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeControl), new FrameworkPropertyMetadata(typeof(TimeControl)));
		}

		#endregion

		#region Public properties

		public Time Value
		{
			get { return (Time)this.GetValue(ValueProperty); }
			set { this.SetValue(ValueProperty, value); }
		}

		public bool ShowSeconds
		{
			get { return (bool)this.GetValue(ShowSecondsProperty); }
			set { this.SetValue(ShowSecondsProperty, value); }
		}

		public string Hours
		{
			get { return (string)this.GetValue(HoursProperty); }
			set { this.SetValue(HoursProperty, value); }
		}

		public string Minutes
		{
			get { return (string)this.GetValue(MinutesProperty); }
			set { this.SetValue(MinutesProperty, value); }
		}

		public string Seconds
		{
			get { return (string)this.GetValue(SecondsProperty); }
			set { this.SetValue(SecondsProperty, value); }
		}

		#endregion

		#region Utility methods

		/// <summary>
		/// Returns the value as plain decimal text if it is a string parsing to an int within
		/// from..to inclusive; null, non-string or out-of-range input becomes an empty string. For
		/// example, "07" with 0..23 gives "7" and "24" gives "".
		/// </summary>
		private static object ValidateIntInRange(object value, int from, int to)
		{
			int intValue;

			if (value == null ||
				value.GetType() != typeof(string) ||
				!int.TryParse((string)value, out intValue) ||
				intValue < from ||
				intValue > to)
			{
				return string.Empty;
			}

			return intValue.ToString();
		}

		#endregion

		#region Property changed handlers

		private static void TimeFieldsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TimeControl control = (TimeControl)d;

			if (control._suspendValueUpdate)
			{
				return;
			}

			var oldValue = (Time)d.GetValue(ValueProperty);

			var hours = GetNullableIntValue((string)d.GetValue(HoursProperty));
			var minutes = GetNullableIntValue((string)d.GetValue(MinutesProperty));
			var seconds = GetNullableIntValue((string)d.GetValue(SecondsProperty));

			// Empty fields parse to null components, so a partly filled time still yields a value;
			// hours "09" with empty minutes and seconds gives Time(9, null, null).
			var newValue = new Time(hours, minutes, seconds);

			// Comparing first skips the set when the parsed numbers match the current Value.
			if (!oldValue.Equals(newValue))
			{
				d.SetValue(ValueProperty, newValue);
			}
		}

		private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var newTimeValue = (Time)e.NewValue;
			TimeControl self = (TimeControl)d;

			self._suspendValueUpdate = true;
			// Disposing the handle at the end of the block clears the flag, even if one of the
			// SetValue calls throws.
			using (Disposable.Create(() => self._suspendValueUpdate = false))
			{
				// The lifted != treats two nulls as equal and a number against null as different,
				// so only fields whose number actually changed are rewritten.
				if (newTimeValue.Hours != GetNullableIntValue((string)d.GetValue(HoursProperty)))
				{
					d.SetValue(HoursProperty, NullableIntToString(newTimeValue.Hours));
				}

				if (newTimeValue.Minutes != GetNullableIntValue((string)d.GetValue(MinutesProperty)))
				{
					d.SetValue(MinutesProperty, NullableIntToString(newTimeValue.Minutes));
				}

				if (newTimeValue.Seconds != GetNullableIntValue((string)d.GetValue(SecondsProperty)))
				{
					d.SetValue(SecondsProperty, NullableIntToString(newTimeValue.Seconds));
				}
			}
		}

		#endregion

		#region Coerce value callbacks

		/// <summary>
		/// Left-pads with zeros to at least digits characters; null, empty or long enough strings
		/// come back unchanged, and a non-string gives null. "5" with 2 gives "05"; "123" stays
		/// "123".
		/// </summary>
		private static string FormatString(object value, int digits)
		{
			string s = value as string;

			if (string.IsNullOrEmpty(s) || s.Length >= digits)
			{
				return s;
			}

			return s.PadLeft(digits, '0');
		}

		/// <summary>
		/// Range-check then pad: "5" becomes "05", while "24" or "ab" becomes an empty string.
		/// </summary>
		private static object CoerceHoursValue(DependencyObject d, object value)
		{
			return FormatString(ValidateIntInRange(value, 0, 23), 2);
		}

		private static object CoerceMinutesValue(DependencyObject d, object value)
		{
			return FormatString(ValidateIntInRange(value, 0, 59), 2);
		}

		private static object CoerceSecondsValue(DependencyObject d, object value)
		{
			return FormatString(ValidateIntInRange(value, 0, 59), 2);
		}

		#endregion

		/// <summary>
		/// int.TryParse returns false for null and empty text, so both map to null here.
		/// </summary>
		private static int? GetNullableIntValue(string intAsString)
		{
			int? retVal = null;

			int intValue;
			if (int.TryParse(intAsString, out intValue))
			{
				retVal = intValue;
			}

			return retVal;
		}

		/// <summary>
		/// Null maps to an empty string, the same text coercion produces for invalid input, so a
		/// missing component shows as an empty field.
		/// </summary>
		private static string NullableIntToString(int? value)
		{
			if (value != null)
			{
				return FormatString(value.ToString(), 2);
			}

			return string.Empty;
		}
	}
}
