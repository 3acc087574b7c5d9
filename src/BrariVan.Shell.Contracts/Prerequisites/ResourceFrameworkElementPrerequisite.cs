/*
 * Describes a dependency on a FrameworkElement found by a resource key object; a null key is
 * rejected, and each instance reports the shared keyless ProviderKey as its provider key.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Prerequisites
{
    [Serializable]
    [DataContract(Name = "ResourceFrameworkElementPrerequisite", Namespace = "autobahn")]
    public sealed class ResourceFrameworkElementPrerequisite : KeyedPrerequisite<object, FrameworkElement>
    {
        public static readonly ResourceFrameworkElementPrerequisite ProviderKey = new ResourceFrameworkElementPrerequisite();

        public ResourceFrameworkElementPrerequisite(object resourceKey) : base(resourceKey)
        {
            Guard.ArgumentIsNotNull(resourceKey, "resourceKey");
        }

        /// <summary>
        /// Creates the keyless instance stored in ProviderKey, so it bypasses the null-key guard.
        /// </summary>
        private ResourceFrameworkElementPrerequisite()
        {
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            return ProviderKey;
        }
    }
}
