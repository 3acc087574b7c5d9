/*
 * Holds a tab's status colour and raises a change event carrying colour values. The enum is fully
 * qualified to keep it apart from the property and namespace of the same name.
 */
using BrariVan.Common;
using System;

namespace GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor
{
    public interface ITabStatusColorController
    {
        GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor.TabStatusColor TabStatusColor { get; set; }

        event EventHandler<PropertyChangedEventArgs<GarlaTro.UI.Contracts.Modularity.Controllers.TabStatusColor.TabStatusColor>> TabStatusColorChanged;
    }
}
