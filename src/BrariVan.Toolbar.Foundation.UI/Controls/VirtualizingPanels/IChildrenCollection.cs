/*
 * Internal contract for adding and removing IItemContainerInfo children.
 */
namespace BrariVan.Toolbar.Foundation.UI.Controls.VirtualizingPanels
{
	internal interface IChildrenCollection
	{
		void AddChild(IItemContainerInfo child);
		void RemoveChild(IItemContainerInfo child);
	}
}
