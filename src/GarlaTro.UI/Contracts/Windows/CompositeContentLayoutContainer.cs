/*
 * Two serialized forms of a container's saved layout; each wraps the original layout StateData
 * together with keys of the components it holds. The later form pairs keys instead of listing
 * them. Both write their keys under the same member name, so stored data of one shape will not
 * read as the other.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using BrariVan.Shell.Contracts.Modularity;

using GarlaTro.UI.Contracts.StateSerialization;

namespace GarlaTro.UI.Contracts.Windows
{
    public class CompositeContentLayoutContainerV2
    {
        [DataMember(Name = "originalLayout", IsRequired = true, Order = 0)]
        private readonly StateData _originalLayout;

        /// <summary>
        /// Holds two UiKeys per contained component. The constructor takes the array as given, null
        /// included.
        /// </summary>
        [DataMember(Name = "containedComponentKeys", IsRequired = true, Order = 1)]
        private readonly KeyValuePair<UiKey, UiKey>[] _updatedContainedComponentKeys;

        public CompositeContentLayoutContainerV2(StateData originalLayout, KeyValuePair<UiKey, UiKey>[] updatedContainedComponentKeys)
        {
            this._originalLayout = originalLayout;
            this._updatedContainedComponentKeys = updatedContainedComponentKeys;
        }

        public StateData OriginalLayout
        {
            get
            {
                return this._originalLayout;
            }
        }

        /// <summary>
        /// Returns the stored array itself, so changes made through it change this container.
        /// </summary>
        public KeyValuePair<UiKey, UiKey>[] UpdatedContainedComponentKeys
        {
            get
            {
                return this._updatedContainedComponentKeys;
            }
        }
    }

    public class CompositeContentLayoutContainer
    {
        [DataMember(Name = "originalLayout", IsRequired = true, Order = 0)]
        private readonly StateData _originalLayout;

        /// <summary>
        /// A plain list of contained keys, stored under the same "containedComponentKeys" name that
        /// the V2 form uses for pairs.
        /// </summary>
        [DataMember(Name = "containedComponentKeys", IsRequired = true, Order = 1)]
        private readonly UiKey[] _containedComponentKeys;

        public CompositeContentLayoutContainer(StateData originalLayout, UiKey[] containedComponentKeys)
        {
            this._originalLayout = originalLayout;
            this._containedComponentKeys = containedComponentKeys;
        }

        public StateData OriginalLayout
        {
            get
            {
                return this._originalLayout;
            }
        }

        public UiKey[] ContainedComponentKeys
        {
            get
            {
                return _containedComponentKeys;
            }
        }
    }
}
