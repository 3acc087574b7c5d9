using System;
using System.Collections.Generic;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Workspaces
{
    /// <summary>
    /// Describes a window together with per-area maps keyed by area id for app keys, inner layouts,
    /// contexts and tags.
    /// </summary>
    public interface IWindowLayoutItem
    {
        WindowDto Dto { get; }
        IDictionary<string, string> AreaToAppKeyMapping { get; }

        IDictionary<string, string> AreaToInnerLayoutMapping { get; }

        IDictionary<string, PlexusContextDto[]> AreaToContextsMapping { get; }
        IDictionary<string, System.Collections.Immutable.IImmutableSet<string>> AreaToTagsMapping { get; }
        /// <summary>
        /// Null when the item has never been updated.
        /// </summary>
        DateTime? UpdatedOn { get; }

        AppAreaDescriptor GetAreaDescriptor(string areaId);
    }

     /// <summary>
     /// T is covariant, so an IStorableWindow of a derived item can be used where one of
     /// IWindowLayoutItem is expected.
     /// </summary>
     public interface IStorableWindow<out T>
         where T: IWindowLayoutItem
     {
        /// <summary>
        /// A live window layout item, with updated areas and their content.
        /// </summary>
        T Running { get; }

        /// <summary>
        /// The stored, serializable key, to be saved to disk and used to restore the window layout. 
        /// </summary>
        T Saved { get; }
    }
}
