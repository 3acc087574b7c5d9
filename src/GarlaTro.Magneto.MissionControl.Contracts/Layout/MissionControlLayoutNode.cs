/*
 * Mutable tree node built by GetComponentHierarchy. The parent is fixed at construction and
 * children are appended afterwards, so IsLeaf stays true until the first AddChild. Children
 * exposes the live list, and EntryPointDescriptor builds a new application-level descriptor from
 * the layout on each read.
 */
using System.Collections.Generic;
using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.MissionControl.Contracts.Layout
{
	internal sealed class MissionControlLayoutNode : IMissionControlLayoutNode
	{
		private readonly MissionControlComponentLayout _layout;
		private readonly IMissionControlLayoutNode _parent;
		private readonly List<IMissionControlLayoutNode> _children = new List<IMissionControlLayoutNode>();

		public MissionControlLayoutNode(IMissionControlLayoutNode parent, MissionControlComponentLayout layout)
		{
			_parent = parent;
			_layout = layout;
		}

		public IMissionControlLayoutNode Parent
		{
			get { return _parent; }
		}

		public IEnumerable<IMissionControlLayoutNode> Children
		{
			get { return _children; }
		}

		public MissionControlComponentLayout Layout
		{
			get { return _layout; }
		}

		public ApplicationEntryPointDescriptor EntryPointDescriptor
		{
			get{return new ApplicationEntryPointDescriptor(_layout.ApplicationId, _layout.EntryPointId);}
		}

		public bool IsLeaf
		{
			get { return _children.Count == 0; }
		}

		public void AddChild(IMissionControlLayoutNode child)
		{
			_children.Add(child);
		}
	}
}
