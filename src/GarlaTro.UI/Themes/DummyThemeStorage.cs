using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;

using JetBrains.Annotations;

using BrariVan.Controls.ThemeSupport;
using BrariVan.Shell.Contracts;

namespace GarlaTro.UI.Themes
{
	/// <summary>
	/// Dummy implementation of the <see cref="IThemeStorage"/> that returns default values.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "Overrides popular interface.")]
	public sealed class DummyThemeStorage: IThemeStorage
	{
		private readonly IObservable<InstalledTheme> _theme;
		
		public DummyThemeStorage([CanBeNull] string theme)
		{
			InstalledTheme defaultTheme;
			// Parsing ignores case; a null, empty or unrecognised name gives Day.
			if (string.IsNullOrEmpty(theme) || !Enum.TryParse(theme, true, out defaultTheme))
			{
				defaultTheme = InstalledTheme.Day;
			}

			// Observable.Return emits the one theme and completes on each subscription.
			_theme = Observable.Return(defaultTheme);
		}

		public bool Enabled
		{
			// Reports storage as disabled; Save below discards its argument.
			get { return false; }
		}

		public void Save(InstalledTheme theme)
		{
		}

		public IObservable<InstalledTheme> Load()
		{
			return _theme;
		}
	}
}
