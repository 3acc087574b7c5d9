/*
 * Extension helpers that walk the WPF element trees: one climbs from an element to the nearest
 * ancestor of a type, the others search descendants depth first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace BrariVan.Toolbar.Foundation.UI.Framework.SpeechBubble
{
	public static class SpeechBubbleExtensions
	{
		public static bool TryFindParent<T>(this FrameworkElement child, out T parent) where T : DependencyObject
		{
			return TryFindParent(child, out parent, (DependencyObject el) => false);
		}

		/// <summary>
		/// Each step prefers the logical parent, then the templated parent, then the visual parent.
		/// The walk ends at the first node of type T, at a node that is not a FrameworkElement, or
		/// at a node matching the stop condition, which is checked first and is never returned.
		/// </summary>
		public static bool TryFindParent<T>(this FrameworkElement child, out T parent, Func<DependencyObject, bool> searchStopCondition) where T : DependencyObject
		{
			FrameworkElement node = child;
			parent = null;
			while (node != null && parent == null)
			{
				node = (node.Parent ?? node.TemplatedParent ?? VisualTreeHelper.GetParent(node)) as FrameworkElement;
				if (node != null && searchStopCondition(node))
				{
					break;
				}
				parent = node as T;
			}
			return parent != null;
		}

		public static IEnumerable<T> FindChildrenOfType<T>(this DependencyObject parent) where T : DependencyObject
		{
			return parent.FindChildrenOfType((T t) => true);
		}

		/// <summary>
		/// A Popup with a child yields that child as its only child, because popup content is not
		/// reached through the popup's visual children; each match comes before its own
		/// descendants, in child order.
		/// </summary>
		public static IEnumerable<T> FindChildrenOfType<T>(this DependencyObject parent, Predicate<T> filter) where T : DependencyObject
		{
			Popup popup = parent as Popup;
			bool isPopupWithChild = popup != null && popup.Child != null;
			int cnt = (isPopupWithChild ? 1 : VisualTreeHelper.GetChildrenCount(parent));
			for (int i = 0; i < cnt; i++)
			{
				DependencyObject child = (isPopupWithChild ? popup.Child : VisualTreeHelper.GetChild(parent, i));
				if (child is T match && filter(match))
				{
					yield return match;
				}
				foreach (T item in child.FindChildrenOfType(filter))
				{
					yield return item;
				}
			}
		}

		public static T FindChildOfType<T>(this DependencyObject parent) where T : DependencyObject
		{
			return parent.FindChildrenOfType<T>().Single();
		}

		/// <summary>
		/// Single throws when no descendant, or more than one, has that name.
		/// </summary>
		public static T FindChildOfType<T>(this DependencyObject parent, string name) where T : FrameworkElement
		{
			return parent.FindChildrenOfType<T>().Single((T p) => p.Name == name);
		}
	}
}
