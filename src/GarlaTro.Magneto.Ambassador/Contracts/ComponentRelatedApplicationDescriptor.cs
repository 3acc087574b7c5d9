/*
 * Node of a tree of related applications. Each application may hold groups as SubItems, and each
 * ComponentRelatedApplicationGroupDescriptor holds applications in turn, so the two types nest to
 * any depth.
 */
namespace GarlaTro.Magneto.Ambassador.Contracts
{
	public sealed class ComponentRelatedApplicationDescriptor
	{
		private readonly string _displayName;
		private readonly string _applicationIdentifier;
		private ComponentRelatedApplicationGroupDescriptor[] _subItems;
		/// <summary>
		/// Raw icon bytes, stored and returned as the same array without copying.
		/// </summary>
		private byte[] _icon;

		public ComponentRelatedApplicationDescriptor(string displayName, string applicationIdentifier, byte[] icon, ComponentRelatedApplicationGroupDescriptor[] subItems)
		{
			_displayName = displayName;
			_applicationIdentifier = applicationIdentifier;
			_subItems = subItems;
			_icon = icon;
		}

		/// <summary>
		/// Leaves SubItems null until the setter assigns it, so readers must handle null.
		/// </summary>
		public ComponentRelatedApplicationDescriptor(string displayName, string applicationIdentifier, byte[] icon)
		{
			_displayName = displayName;
			_applicationIdentifier = applicationIdentifier;
			_icon = icon;
		}

		public string DisplayName
		{
			get { return _displayName; }
		}

		public string ApplicationIdentifier
		{
			get { return _applicationIdentifier; }
		}

		public byte[] Icon
		{
			get { return _icon; }
		}

		public ComponentRelatedApplicationGroupDescriptor[] SubItems
		{
			get { return _subItems; }
			set { _subItems = value; }
		}
	}
}
