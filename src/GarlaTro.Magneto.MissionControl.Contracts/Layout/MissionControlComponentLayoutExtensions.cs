/*
 * Turns a flat set of component layouts into parent-child trees and reads their leaves. A
 * component's parent is the layout whose component key equals its region key within the same
 * application instance id. TopologicalSorter first orders the layouts so each parent comes before
 * its children, which lets GetComponentHierarchy find every parent node already built. Layouts
 * whose region key matches no component are returned as roots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.MissionControl.Contracts.Layout
{
	public static class MissionControlComponentLayoutExtensions
	{
		public static IMissionControlLayoutNode[] GetComponentHierarchy(this IEnumerable<MissionControlComponentLayout> layouts)
		{
			MissionControlComponentLayout[] sorted = new TopologicalSorter(layouts).Sort();

			// Keyed by instance id and component key; Tuple equality compares both items by value.
			var layoutTrees = new Dictionary<ApplicationComponentKey, MissionControlLayoutNode>();

			foreach (var layout in sorted)
			{
				MissionControlLayoutNode parent;
				// Parent stays null for a root. Sorting puts any existing parent earlier, so its
				// node is already here.
				layoutTrees.TryGetValue(GetRegionKey(layout), out parent);

				MissionControlLayoutNode layoutTree = new MissionControlLayoutNode(parent, layout);
				if (parent != null)
					parent.AddChild(layoutTree);

				// Add throws on a repeated key, but Visit pushes only the first layout it reaches
				// for a given key.
				layoutTrees.Add(GetKey(layout), layoutTree);
			}

			// Example: in instance i1, A has key a and region r0, and B has key b and region a. No
			// layout has key r0, so only A is returned, with B as its child. Layouts sharing a key
			// map to the same node.
			return layouts.Where(x => !layoutTrees.ContainsKey(GetRegionKey(x))).Select(x => layoutTrees[GetKey(x)]).ToArray();
		}

		/// <summary>
		/// Lazy depth-first walk that yields leaves in child order; a node with no children yields
		/// itself.
		/// </summary>
		public static IEnumerable<IMissionControlLayoutNode> GetLeaves(this IMissionControlLayoutNode node)
		{
			if (node.IsLeaf)
			{
				yield return node;
			}
			else
			{
				foreach (IMissionControlLayoutNode child in node.Children)
				{
					foreach (IMissionControlLayoutNode leaf in child.GetLeaves())
						yield return leaf;
				}
			}
		}

		/// <summary>
		/// Derives from Tuple, so equality and hashing come from its structural comparison of
		/// instance id and key.
		/// </summary>
		private sealed class ApplicationComponentKey : Tuple<string, UiKey>
		{
			public ApplicationComponentKey(string applicationInstanceId, UiKey componentKey) : base(applicationInstanceId, componentKey)
			{
			}

			public UiKey ComponentKey
			{
				get { return Item2; }
			}

			public string ApplicationInstanceId
			{
				get { return Item1; }
			}
		}

		private static ApplicationComponentKey GetKey(MissionControlComponentLayout x)
		{
			return new ApplicationComponentKey(x.ApplicationInstanceId, x.AmbassadorComponent.ComponentKey);
		}

		private static ApplicationComponentKey GetRegionKey(MissionControlComponentLayout x)
		{
			return new ApplicationComponentKey(x.ApplicationInstanceId, x.AmbassadorComponent.RegionKey);
		}

		private class TopologicalSorter
		{
			private readonly IEnumerable<MissionControlComponentLayout> _layouts;
			/// <summary>
			/// Maps each region key to the layouts placed in it, that is, a parent's key to its
			/// children.
			/// </summary>
			private readonly Dictionary<ApplicationComponentKey, List<MissionControlComponentLayout>> _componentKeyToChildren = new Dictionary<ApplicationComponentKey, List<MissionControlComponentLayout>>();

			public TopologicalSorter(IEnumerable<MissionControlComponentLayout> layouts)
			{
				_layouts = layouts;

				foreach (MissionControlComponentLayout layout in layouts)
				{
					List<MissionControlComponentLayout> children;
					if (!_componentKeyToChildren.TryGetValue(GetRegionKey(layout), out children))
					{
						children = new List<MissionControlComponentLayout>();
						_componentKeyToChildren.Add(GetRegionKey(layout), children);
					}
					children.Add(layout);
				}
			}

			/// <summary>
			/// A layout is pushed only after all its children, and Stack.ToArray lists the last
			/// pushed first, so parents precede children in the result. Example: A and its child B
			/// are pushed as B then A and returned as [A, B].
			/// </summary>
			public MissionControlComponentLayout[] Sort()
			{
				var visited = new HashSet<ApplicationComponentKey>();
				var layoutsOnCurrentStack = new HashSet<ApplicationComponentKey>();
				var result = new Stack<MissionControlComponentLayout>();
				foreach (MissionControlComponentLayout layout in _layouts)
				{
					Visit(layout, result, visited, layoutsOnCurrentStack);
				}

				return result.ToArray();
			}

			private void Visit(MissionControlComponentLayout current, Stack<MissionControlComponentLayout> result, HashSet<ApplicationComponentKey> visited, HashSet<ApplicationComponentKey> layoutsOnStack)
			{
				var item = GetKey(current);
				// layoutsOnStack gets a key only when its Visit finishes. A key that is visited
				// but unfinished is still being walked further up this recursion, so reaching it
				// again means a cycle. Example: A in region b and B in region a makes visiting A
				// reach B, which reaches A and throws.
				if (visited.Contains(item))
				{
					if (!layoutsOnStack.Contains(item))
						throw new InvalidOperationException("A cycle exists in component tree.");
					return;
				}

				visited.Add(item);
				List<MissionControlComponentLayout> children;
				if (_componentKeyToChildren.TryGetValue(item, out children))
				{
					foreach (MissionControlComponentLayout child in children)
					{
						Visit(child, result, visited, layoutsOnStack);
					}
				}

				result.Push(current);
				layoutsOnStack.Add(item);
			}
		}
	}
}
