/*
 * Shows another title part's title through a composite format string, with the title as argument
 * {0} and the invariant culture; format "[{0}]" with "Log" gives "[Log]". The wrapped part's
 * TitleChanged is re-raised with both old and new values formatted. Setting Title here does
 * nothing, so the title changes only through the wrapped part.
 */
namespace GarlaTro.UI.Modularity.ComponentParts
{
	using System;
	using System.Globalization;
	using BrariVan.Common;
	using UI.Contracts.Modularity.ComponentParts;

	public sealed class FormatTitleComponentPartDecorator : ITitleComponentPart
	{
		private readonly string _formatString;
		private readonly ITitleComponentPart _titlePart = null;

		public FormatTitleComponentPartDecorator(ITitleComponentPart titlePart, string formatString)
		{
			Guard.ArgumentIsNotNull(titlePart, "titlePart");
			Guard.ArgumentIsNotEmpty(formatString, "formatString");

			_titlePart = titlePart;
			_formatString = formatString;

			titlePart.TitleChanged += this.OnTitleChanged;
		}

		public event EventHandler<PropertyChangedEventArgs<string>> TitleChanged;

		public string Title
		{
			get
			{
				return Format(_titlePart.Title);
			}
			set
			{
			}
		}

		private void OnTitleChanged(object sender, PropertyChangedEventArgs<string> e)
		{
			var handler = this.TitleChanged;

			if (handler != null)
			{
				var eventArgs = new PropertyChangedEventArgs<string>(Format(e.OldValue), Format(e.NewValue));

				handler(this, eventArgs);
			}
		}

		private string Format(string value)
		{
			return string.Format(CultureInfo.InvariantCulture, _formatString, value);
		}
	}
}
