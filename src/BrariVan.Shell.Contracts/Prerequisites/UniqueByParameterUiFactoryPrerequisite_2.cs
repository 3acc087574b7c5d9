/*
 * Describes a dependency on a typed UI factory that is made unique per parameter. It combines a
 * factory prerequisite with an optional prerequisite for a key selector, which maps a TParam to an
 * object key. Every public constructor funnels into the two-prerequisite constructor, which
 * requires the factory prerequisite and accepts a null selector. Equality compares both parts, and
 * visitors walk the factory prerequisite and then the selector when one is present.
 */
using System;
using System.Runtime.Serialization;
using BrariVan.Common;
using BrariVan.Common.Helpers;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts;

namespace BrariVan.Shell.Contracts.Prerequisites
{
    [Serializable]
    [DataContract(Name = "UniqueByParameterUiFactoryPrerequisite`2", Namespace = "autobahn")]
    public sealed partial class UniqueByParameterUiFactoryPrerequisite<TController, TParam> : Prerequisite<IUiFactory<TController, TParam>>
        where TController : class, IController
    {
        [DataMember(Name = "prerequisite", IsRequired = true, Order = 0)] private readonly Prerequisite<IUiFactory<TController, TParam>> _prerequisite;
        [DataMember(Name = "keySelector", IsRequired = true, Order = 1)] private readonly Prerequisite<BrariVan.Common.IFactory<TParam, object>> _keySelectorPrerequisite;

        public UniqueByParameterUiFactoryPrerequisite(string factoryKey) : this(new UiFactoryPrerequisite<TController, TParam>(factoryKey))
        {
        }

        public UniqueByParameterUiFactoryPrerequisite(UiKey factoryKey) : this(new UiFactoryPrerequisite<TController, TParam>(factoryKey))
        {
        }

        /// <summary>
        /// The null is cast so the call binds to the Prerequisite overload; a bare null would be
        /// ambiguous between that overload and the Func overload.
        /// </summary>
        public UniqueByParameterUiFactoryPrerequisite(Prerequisite<IUiFactory<TController, TParam>> prerequisite) : this(prerequisite, (Prerequisite<BrariVan.Common.IFactory<TParam, object>>)null)
        {
        }

        /// <summary>
        /// Forwards a Func key selector to the two-argument overload below.
        /// </summary>
        public UniqueByParameterUiFactoryPrerequisite(UiKey factoryKey, Func<TParam, object> keySelector)
            : this(new UiFactoryPrerequisite<TController, TParam>(factoryKey), keySelector)
        {
        }

        public UniqueByParameterUiFactoryPrerequisite(UiKey factoryKey, Prerequisite<BrariVan.Common.IFactory<TParam, object>> keySelectorPrerequisite)
            : this(new UiFactoryPrerequisite<TController, TParam>(factoryKey), keySelectorPrerequisite)
        {
        }
        /// <summary>
        /// A non-null Func is wrapped in a DelegateFactory and held as a ValuePrerequisite; a null
        /// Func leaves the selector null, the same as the one-argument constructor.
        /// </summary>
        public UniqueByParameterUiFactoryPrerequisite(Prerequisite<IUiFactory<TController, TParam>> prerequisite, Func<TParam, object> keySelector)
            : this(prerequisite, keySelector == null ? null : new ValuePrerequisite<BrariVan.Common.IFactory<TParam, object>>(new DelegateFactory<TParam, object>(keySelector)))
        {
        }

        public UniqueByParameterUiFactoryPrerequisite(Prerequisite<IUiFactory<TController, TParam>> prerequisite, Prerequisite<BrariVan.Common.IFactory<TParam, object>> keySelectorPrerequisite)
        {
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            _prerequisite = prerequisite;
            _keySelectorPrerequisite = keySelectorPrerequisite;
        }

        /// <summary>
        /// Shared by every TController and TParam combination, so ConvertToProviderKey returns the
        /// same object for each.
        /// </summary>
        public static Prerequisite<IUiFactory> ProviderKey => WellKnownUiPrerequisites.UniqueByParameterUiFactoryProviderKey;

        public Prerequisite<IUiFactory<TController, TParam>> Prerequisite => _prerequisite;

        public Prerequisite<BrariVan.Common.IFactory<TParam, object>> KeySelectorPrerequisite => _keySelectorPrerequisite;

        protected override void AcceptCore(IMetadataVisitor visitor)
        {
            Prerequisite.Accept(visitor);

            // The selector is optional, so it is visited only when set.
            if (KeySelectorPrerequisite != null) KeySelectorPrerequisite.Accept(visitor);
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            return ProviderKey;
        }

        protected override bool EqualsCore(BasePrerequisite other)
        {
            // The cast throws if other is a different type, so callers must pass an instance of
            // this same closed type.
            var byParameterPrerequisite = (UniqueByParameterUiFactoryPrerequisite<TController, TParam>)other;

            return Equals(byParameterPrerequisite.KeySelectorPrerequisite, KeySelectorPrerequisite) &&
                   Equals(byParameterPrerequisite.Prerequisite, Prerequisite);
        }

        protected override int GetHashCodeCore()
        {
            // The key selector is not hashed, so instances that differ only in selector share a
            // hash code while EqualsCore still tells them apart.
            return HashCodeHelper.Combine(base.GetHashCodeCore(), Prerequisite);
        }
    }
}
