using System.Threading.Tasks;
using GarlaTro.UI.Contracts.StateSerialization;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	/// <summary>
	/// 	Provides access to the container in which the ambassador process is hosted.
	/// 	This allows ambassador assets to perform container level operations without the
	/// 	need to act upon a specific ambassador component.
	/// 
	/// 	This interface is obtained by applications through the use of the GarlaTro 
	/// 	Platform prerequisite based manner, see prerequisites documentation in the 
	/// 	GarlaTro Platform Guide.
	/// </summary>
	public interface IAmbassadorApplicationController
	{
		/// <summary>
		/// 	Saves the bundle state and signals the container to close.
		/// </summary>
		/// <returns>
		/// 	A task that can be waited on.
		/// </returns>
		Task SaveAndCloseBundle();
	}
}
