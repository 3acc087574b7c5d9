/*
 * Selection state with a typed change event; Select requests selection and returns a boolean.
 */
namespace GarlaTro.UI.Contracts.Modularity.ComponentParts
{
    using BrariVan.Common;
    using System;

    public interface ISelectionComponentPart
    {
        event EventHandler<PropertyChangedEventArgs<bool>> IsSelectedChanged;

        bool IsSelected { get; }

        bool Select();
    }
}
