using BrariVan.Synapse.Client;

namespace BrariVan.Toolbar
{
	/// <summary>
	/// Typed proxy of the 'BrariVan.Toolbar.FlushEvents.1' action (the Synapse host offers it): asks the
	/// provider to send the events it holds.
	/// </summary>
	[Action("BrariVan.Toolbar.FlushEvents.1")]
	public interface IFlushEvents1 : IActionProxy<VoidMessage1, VoidMessage1>
	{
	}
}
