namespace GarlaTro.UI.Modularity.ComponentParts
{
	using System;
	using Common.Logging;
	using BrariVan.Common;
	using UI.Contracts.Modularity.ComponentParts;

	/// <summary>
	/// Title part whose value can be forced: while forced, plain Title sets only update the
	/// fallback used when the title is later cleared.
	/// </summary>
	public sealed class ForceTitleComponentPart : ITitleComponentPart
	{
		private readonly object _forceTitleAccess = new object();
		private static readonly ILog Logger = LogManager.GetLogger<ForceTitleComponentPart>();
		private bool _isTitleForced;
		private string _title;
		private string _fallbackTitle = null;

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
				lock (_forceTitleAccess)
				{
					return _title;
				}
			}
			set
			{
				// The fallback is kept raw and untrimmed, even when a forced title keeps this
				// value from showing.
				_fallbackTitle = value;

				SetTitle(value, false);
			}
		}

		private void SetTitle(string value, bool forceSet)
		{
			Logger.InfoFormat("Setting title, current value: {0}, new value: {1}, force: {2}", _title??string.Empty, value??string.Empty, forceSet);

			var raiseTitlePropertyChanged = false;
			var raiseForceTitlePropertyChanged = false;
			PropertyChangedEventArgs<string> titleChangedEventArgs = null;
			// Null and whitespace-only values both become empty and take the clearing branch
			// below.
			var newTitle = (value ?? String.Empty).Trim();

			Logger.InfoFormat("Value to set: {0}", newTitle);

			lock (_forceTitleAccess)
			{
				if (String.IsNullOrWhiteSpace(newTitle))
				{
					Logger.InfoFormat("Value to set is empty -> clearing force flag, setting title to fallback one: {0}", _fallbackTitle??string.Empty);

					if (_isTitleForced)
					{
						_isTitleForced = false;
						raiseForceTitlePropertyChanged = true;
					}
					// An empty value always clears the force flag and shows the last plain Title
					// value, e.g. ForceTitle("A"), Title = "B", ForceTitle("") shows "B".
					titleChangedEventArgs = new PropertyChangedEventArgs<string>(_title, _fallbackTitle);
					// Skips the event only when the title stays the same blank value, so clearing
					// twice raises nothing.
					raiseTitlePropertyChanged = !(String.Equals(_title, _fallbackTitle) && String.IsNullOrWhiteSpace(_fallbackTitle));
					_title = _fallbackTitle;
				}
				else
				{
					if (forceSet)
					{
						if (!_isTitleForced)
						{
							_isTitleForced = true;
							raiseForceTitlePropertyChanged = true;
						}

						Logger.Info("forceSet is provided, _isTitleForced will be true");
					}

					// A plain set is ignored while the title is forced, so no event is raised.
					if (forceSet || (!_isTitleForced))
					{
						titleChangedEventArgs = new PropertyChangedEventArgs<string>(_title, newTitle);
						// Still raises the event when trimming changed the input, e.g. " A " over
						// "A", even though the stored title is unchanged.
						raiseTitlePropertyChanged = !(String.Equals(_title, newTitle) && String.Equals(value, newTitle));
						_title = newTitle;

						Logger.InfoFormat("forceSet is provided or !isTitleForced, setting title to {0} and setting raiseTitlePropertyChanged to: {1}", _title, raiseForceTitlePropertyChanged);
					}
				}
			}

			// Events are raised outside the lock so handlers can read Title and IsTitleForced
			// without deadlocking.
			if (raiseTitlePropertyChanged)
			{
				OnTitleChanged(titleChangedEventArgs);
			}

			if (raiseForceTitlePropertyChanged)
			{
				OnIsTitleForcedChanged();
			}

			Logger.InfoFormat("SetTitle completed. Title: {0}, isTitleForced: {1}", this._title??string.Empty, this._isTitleForced);
		}

		/// <summary>
		/// Sets and forces the Title of this part.
		/// When IsTitleForced is true the value is not updated by calls to set the Title property.
		/// </summary>
		/// <param name="title">The String value for the Title of the part.</param>
		public void ForceTitle(string title)
		{
			SetTitle(title, true);
		}

		/// <summary>
		/// Gets if the Title of the part is Forced.
		///  When IsTitleForced is true the value is not updated by calls to set the Title property.
		/// </summary>
		public bool IsTitleForced
		{
			get
			{
				lock (_forceTitleAccess)
				{
					return _isTitleForced;
				}
			}
		}

		/// <summary>
		/// Clears the Force flag for the Title.
		/// </summary>
		public void ClearForceFlag()
		{
			bool raiseIsTitleForcedChanged = false;

			lock (_forceTitleAccess)
			{
				// Clearing the flag does not restore the fallback; the forced title stays until
				// the next set.
				if (_isTitleForced)
				{
					_isTitleForced = false;
					raiseIsTitleForcedChanged = true;
				}
			}

			if (raiseIsTitleForcedChanged)
			{
				OnIsTitleForcedChanged();
			}
		}

		/// <summary>
		/// Refreshes the Title of the part by calling the TitleChanged event with
		/// the current Title value being passed as both the old and new values.
		/// </summary>
		public void RefreshTitle()
		{
			// Reads _title outside the lock, so this may see a value from a set that is still in
			// progress.
			TitleChanged?.Invoke(this, new PropertyChangedEventArgs<string>(_title, _title));
		}

		/// <summary>
		/// Raised when the IsTitleForced property changes
		/// </summary>
		public event EventHandler IsTitleForcedChanged;

		private void OnIsTitleForcedChanged()
		{
			this.IsTitleForcedChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnTitleChanged(PropertyChangedEventArgs<string> arguments)
		{
			TitleChanged?.Invoke(this, arguments);
		}
	}
}
