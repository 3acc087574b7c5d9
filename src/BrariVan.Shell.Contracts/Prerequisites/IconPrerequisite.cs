/*
 * Describes a dependency on an ImageSource looked up by an icon key object; every instance reports
 * the shared keyless ProviderKey as its provider key.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media;
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Prerequisites
{
    [Serializable]
    [DataContract(Name = "IconPrerequisite", Namespace = "autobahn")]
    public sealed class IconPrerequisite : KeyedPrerequisite<object, ImageSource>
    {
        public static readonly IconPrerequisite ProviderKey = new IconPrerequisite();

        public IconPrerequisite(object iconKey) : base(iconKey)
        {
            Guard.ArgumentIsNotNull(iconKey, "iconKey");
        }

        /// <summary>
        /// Builds the keyless instance held by ProviderKey.
        /// </summary>
        private IconPrerequisite()
        {
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            return ProviderKey;
        }
    }
}
