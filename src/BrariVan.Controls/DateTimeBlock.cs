/*
 * A TextBlock that shows its Text in upper case while IsUpperCase is true, through a coercion
 * hooked into Text's metadata in the static constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace BrariVan.Controls
{
	public class DateTimeBlock : TextBlock
	{

		public static readonly DependencyProperty IsUpperCaseProperty;

		static DateTimeBlock()
		{
			IsUpperCaseProperty = DependencyProperty.Register("IsUpperCase", typeof(bool), typeof(DateTimeBlock));

			TextProperty.OverrideMetadata(typeof(DateTimeBlock),
			new FrameworkPropertyMetadata(String.Empty, OnTextChanged, ToUpper));
		}

		public bool IsUpperCase
		{
			get { return (bool)GetValue(IsUpperCaseProperty); }
			set { SetValue(IsUpperCaseProperty, value); }
		}

		private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{ }

		/// <summary>
		/// Coercion callback for Text: while IsUpperCase is true a null base value becomes empty
		/// and anything else is upper-cased, so "jan 5" shows as "JAN 5"; otherwise the value
		/// passes through unchanged.
		/// </summary>
		private static object ToUpper(DependencyObject d, object basevalue)
		{
			if ((bool)d.GetValue(IsUpperCaseProperty))
				return basevalue == null ? string.Empty : basevalue.ToString().ToUpper();
			return basevalue;
		}
	}
}
