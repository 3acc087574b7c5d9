using System.Collections.Generic;
using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.MissionControl.Contracts.Layout
{
	/// <summary>
	/// 	A layout node containing an <see cref="MissionControlComponentLayout"/>.
	/// </summary>
	public interface IMissionControlLayoutNode
	{
		/// <summary>
		/// 	Gets the children.  The enumeration will be empty if <see cref="IsLeaf"/> is true.
		/// </summary>
		IEnumerable<IMissionControlLayoutNode> Children { get; }

		/// <summary>
		/// 	Gets the proxy to the ambassador component.
		/// </summary>
		MissionControlComponentLayout Layout { get; }

		/// <summary>
		///     Gets the entry point descriptor for this leaf node.
		/// </summary>
		/// <value>
		/// 	The descriptor, or null if it is not a leaf node.
		/// </value>
		ApplicationEntryPointDescriptor EntryPointDescriptor { get; }

		/// <summary>
		/// 	Gets a value indicating whether or not this node can contain child nodes.
		/// </summary>
		bool IsLeaf { get; }
	}
}
