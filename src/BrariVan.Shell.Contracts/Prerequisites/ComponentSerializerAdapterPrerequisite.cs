/*
 * Prerequisite keyed by a portlet state handler type, with an IUiComponentSerializer value. Every
 * closed version maps to one shared provider key.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.FX.UserPreferences.Contracts.Layout;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Prerequisites
{
    /// <summary>
    /// The fixed contract name means every closed generic version serializes under the same data
    /// contract name.
    /// </summary>
    [Serializable, DataContract(Name = "ComponentSerializerAdapterPrerequisite"), ImmutableObject(true)]
    public sealed class ComponentSerializerAdapterPrerequisite<T> : KeyedPrerequisite<Type, IUiComponentSerializer>
        where T : IPortletStateHandler
    {
        public ComponentSerializerAdapterPrerequisite()
            : base(typeof(T))
        {
        }

        /// <summary>
        /// Returns the prerequisite keyed by typeof(IPortletStateHandler) whatever T is, so a
        /// prerequisite for any concrete handler type yields this one shared key.
        /// </summary>
        protected override BasePrerequisite ConvertToProviderKey()
        {
            return new ComponentSerializerAdapterPrerequisite<IPortletStateHandler>();
        }
    }
}
