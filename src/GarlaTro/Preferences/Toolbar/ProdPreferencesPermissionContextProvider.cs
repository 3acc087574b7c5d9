using GarlaTro.Application.MetadataProviders;

namespace GarlaTro.Preferences.Toolbar
{
	/// <summary>
	/// Mock of permissions for our prod preferences
	/// </summary>
	internal class ProdPreferencesPermissionContextProvider : BaseMockPermissionContextProvider
	{
		/// <summary>
		/// Supplies the mock permission context under the "preferences.mock" name.
		/// </summary>
		public ProdPreferencesPermissionContextProvider() : base("preferences.mock", false)
		{}
	}
}
