using BrariVan.Shell.Contracts.Modularity;

using GarlaTro.Contracts;
using GarlaTro.Contracts.Prerequisites;


namespace GarlaTro.UI.Contracts
{
	/// <summary>
	/// Typed prerequisites encompassing GarlaTro controllers.
	/// </summary>
	public static class DeprecatedUiPrerequisites
	{
		/// <summary>
		/// The enum member serves as the key value of the prerequisite below.
		/// </summary>
		private enum UiPrerequisites : int
		{
			UserPreferencesViewFactory
		}


		/// <summary>
		/// Gets a <see cref="Prerequisite{T}"/> that advises the framework that the <see cref="IUiFactory"/> for user preferences is required. 
		/// </summary>
		public static readonly Prerequisite<IUiFactory> UserPreferencesViewFactory = new KeyedPrerequisite<UiPrerequisites, IUiFactory>( UiPrerequisites.UserPreferencesViewFactory );
	}
}
