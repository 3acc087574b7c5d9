/*
 * Titled group of related applications. The title is fixed while the item array can be replaced,
 * and the one-argument constructor leaves Items null until it is set.
 */
namespace GarlaTro.Magneto.Ambassador.Contracts
{
	public class ComponentRelatedApplicationGroupDescriptor
	{
		private readonly string _groupTitle;
		private ComponentRelatedApplicationDescriptor[] _items;

		public ComponentRelatedApplicationGroupDescriptor(string groupTitle, ComponentRelatedApplicationDescriptor[] items)
		{
			_groupTitle = groupTitle;
			_items = items;
		}

		public ComponentRelatedApplicationGroupDescriptor(string groupTitle)
		{
			_groupTitle = groupTitle;
		}

		public string GroupTitle
		{
			get { return _groupTitle; }
		}

		public ComponentRelatedApplicationDescriptor[] Items
		{
			get { return _items; }
			set { _items = value; }
		}
	}
}
