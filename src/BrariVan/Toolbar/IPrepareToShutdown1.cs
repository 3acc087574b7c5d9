using BrariVan.Synapse.Client;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// Typed proxy of the 'BrariVan.Toolbar.PrepareToShutdown.1' action, offered by each application
	/// that wants to hear that the toolbar is shutting down.
	/// </summary>
	[Action("BrariVan.Toolbar.PrepareToShutdown.1")]
	public interface IPrepareToShutdown1 : IActionProxy<VoidMessage1, VoidMessage1>
	{
	}
}
