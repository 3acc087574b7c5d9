/*
 * Moves the Filter text of a ContainsFilter into a ContainsFilterLayout and back, with no
 * conversion in either direction.
 */
using System.Windows;
using BrariVan.Controls.Serialization.Protocols;
using BrariVan.Controls.GridBox;
using BrariVan.Common;

namespace BrariVan.Controls.Serialization.GridBox
{
    /// <summary>
    /// Configuration mediator for <see cref="GridBox.ContainsFilter"/>.
    /// </summary>
    internal class ContainsFilterMediator : IControlLayoutMediator
    {
        public void GetLayout(DependencyObject instance, ISerializableLayout layout)
        {
            Guard.ArgumentIsNotNull(instance, nameof(instance));
            Guard.ArgumentIsNotNull(layout, nameof(layout));

            var target = (ContainsFilter)instance;
            var myLayout = (ContainsFilterLayout)layout;

            myLayout.Reset();

            // The text is copied as it is; a null filter is later written as an empty string by
            // the layout.
            myLayout.Value = target.Filter;
        }

        public void SetLayout(ISerializableLayout layout, DependencyObject instance)
        {
            Guard.ArgumentIsNotNull(instance, nameof(instance));
            Guard.ArgumentIsNotNull(layout, nameof(layout));

            var target = (ContainsFilter)instance;
            var myLayout = (ContainsFilterLayout)layout;
            // Any value, including an empty string, is assigned, so restoring always replaces the
            // control's current filter text.
            target.Filter = myLayout.Value;
        }
    }
}
