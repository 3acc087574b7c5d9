using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	/// <summary>
	///     Provides information about ambasadors that are windows compared to
	///     screens or UI controls, used by Magneto implementations.
	/// </summary>
	public interface IAmbassadorWindowComponentDescriptor
		: IAmbassadorComponentDescriptor
	{
		/// <summary>
		///     Gets the related Window handle.
		/// </summary>
		nint WindowHandle { get; }

		/// <summary>
		///     Gets the WindowLayout descriptor containing information about the current window.
		/// </summary>
		WindowLayout Window { get; }
	}
}
