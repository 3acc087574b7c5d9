namespace GarlaTro.UI.Modularity.ComponentParts
{
	using System;
	using BrariVan.Common;
	using UI.Contracts.Modularity.ComponentParts;

	/// <summary>
	/// This subpart provides Title.
	/// </summary>
	public sealed class TitleComponentPart : ITitleComponentPart
	{
		/// <summary>
		/// Not thread-safe; gets and sets are expected on one thread.
		/// </summary>
		private string _title;

		/// <summary>
		/// Raised when the Title property changes
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<string>> TitleChanged;

		/// <summary>
		/// Gets and sets the Title of this part.
		/// </summary>
		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				// Ordinal string comparison; setting the same text again raises no event.
				if (_title != value)
				{
					var eventArgs = new PropertyChangedEventArgs<string>(_title, value);
					_title = value;

					var handler = TitleChanged;

					if (handler != null)
					{
						handler(this, eventArgs);
					}
				}
			}
		}
	}
}
