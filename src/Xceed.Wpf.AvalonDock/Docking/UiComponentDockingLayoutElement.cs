/*
 * An immutable pairing of a UI component with the LayoutAnchorable that shows it. Equality
 * compares both references, so two pairs are equal only when both parts match.
 */
using System;
using BrariVan.Common;
using BrariVan.Common.Helpers;
using BrariVan.Shell.Core.Modularity;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal struct UiComponentDockingLayoutElement : IEquatable<UiComponentDockingLayoutElement>
    {
        private readonly IUiComponent _uiComponent;
        private readonly LayoutAnchorable _componentLayoutElement;

        public UiComponentDockingLayoutElement(IUiComponent uiComponent, LayoutAnchorable componentLayoutElement)
        {
            // These guards cover only this constructor; a default value of the struct still has
            // both fields null.
            Guard.ArgumentIsNotNull(uiComponent, nameof(uiComponent));
            Guard.ArgumentIsNotNull(componentLayoutElement, nameof(componentLayoutElement));

            _uiComponent = uiComponent;
            _componentLayoutElement = componentLayoutElement;
        }

        public IUiComponent UiComponent => _uiComponent;

        public LayoutAnchorable ComponentLayoutElement => _componentLayoutElement;

        #region Equality members

        public static bool operator ==(UiComponentDockingLayoutElement left, UiComponentDockingLayoutElement right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(UiComponentDockingLayoutElement left, UiComponentDockingLayoutElement right)
        {
            return !left.Equals(right);
        }

        public bool Equals(UiComponentDockingLayoutElement other)
        {
            // Static object.Equals treats two nulls as equal and otherwise defers to each field's
            // own Equals, so two default values compare equal.
            return Equals(_uiComponent, other._uiComponent)
                && Equals(_componentLayoutElement, other._componentLayoutElement);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            // Boxed values of any other type never compare equal.
            return obj is UiComponentDockingLayoutElement && Equals((UiComponentDockingLayoutElement)obj);
        }

        public override int GetHashCode()
        {
            // Built from the same two fields that Equals compares.
            return HashCodeHelper.GetHashCode(_uiComponent, _componentLayoutElement);
        }

        #endregion
    }
}
