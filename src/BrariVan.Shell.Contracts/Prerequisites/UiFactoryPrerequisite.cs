/*
 * Describes dependencies on UI factories looked up by UiKey, in three forms: untyped, typed by
 * controller, and typed by controller and parameter. Only the untyped class keeps a ProviderKey,
 * and the typed forms return that same instance from ConvertToProviderKey, so all three forms
 * share a single provider key.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts.Prerequisites;

namespace BrariVan.Shell.Contracts.Prerequisites
{
    [Serializable]
    [DataContract(Name = "UiFactoryPrerequisite", Namespace = "autobahn")]
    public sealed class UiFactoryPrerequisite : KeyedPrerequisite<UiKey, IUiFactory>
    {
        public static readonly UiFactoryPrerequisite ProviderKey = new UiFactoryPrerequisite();

        public UiFactoryPrerequisite(UiKey factoryKey) : base(factoryKey)
        {
        }

        /// <summary>
        /// Keyless instance used only for ProviderKey.
        /// </summary>
        private UiFactoryPrerequisite()
        {
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            return ProviderKey;
        }
    }

    [Serializable]
    [DataContract(Name = "UiFactoryPrerequisite`1", Namespace = "autobahn")]
    public sealed class UiFactoryPrerequisite<TController> : KeyedPrerequisite<UiKey, IUiFactory<TController>> where TController : class
    {
        public UiFactoryPrerequisite(UiKey factoryKey) : base(factoryKey)
        {
        }

        /// <summary>
        /// Returns the untyped ProviderKey rather than a typed one, so one provider key covers
        /// every controller type.
        /// </summary>
        protected override BasePrerequisite ConvertToProviderKey()
        {
            return UiFactoryPrerequisite.ProviderKey;
        }
    }

    [Serializable]
    [DataContract(Name = "UiFactoryPrerequisite`2", Namespace = "autobahn")]
    public sealed class UiFactoryPrerequisite<TController, TParam> : KeyedPrerequisite<UiKey, IUiFactory<TController, TParam>> where TController : class
    {
        /// <summary>
        /// Turns the string into a UiKey through UiKey.Create before passing it to the base.
        /// </summary>
        public UiFactoryPrerequisite(string factoryKey) : base(UiKey.Create(factoryKey))
        {
        }

        public UiFactoryPrerequisite(UiKey factoryKey) : base(factoryKey)
        {
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            return UiFactoryPrerequisite.ProviderKey;
        }
    }
}
