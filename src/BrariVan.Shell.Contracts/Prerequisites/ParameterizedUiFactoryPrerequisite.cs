/*
 * Describes a dependency on a UI factory chosen by a parameter, pairing a prerequisite for an
 * IUiFactory<IController, TParam> with a prerequisite for the parameter value. The UiKey
 * constructor wraps the key in a UiFactoryPrerequisite and forwards to the main constructor, which
 * rejects null for either part. Metadata visitors walk both parts, and all closed types share one
 * provider key.
 */
using System;
using System.Runtime.Serialization;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using GarlaTro.UI.Contracts;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;

namespace BrariVan.Shell.Contracts.Prerequisites
{
    [Serializable]
    [DataContract(Name = "ParameterizedFactoryPrerequisite`1", Namespace = "autobahn")]
    public sealed class ParameterizedUiFactoryPrerequisite<TParam> : Prerequisite<IUiFactory>
    {
        [DataMember(Name = "Parameter", IsRequired = true, Order = 0)] private readonly Prerequisite<TParam> _parameterPrerequisite;

        [DataMember(Name = "UiFactoryPrerequisite", IsRequired = true, Order = 1)] private readonly Prerequisite<IUiFactory<IController, TParam>> _factoryPrerequisite;

        public ParameterizedUiFactoryPrerequisite(UiKey factoryKey, Prerequisite<TParam> parameterPrerequisite) : this(
            new UiFactoryPrerequisite<IController, TParam>(factoryKey), parameterPrerequisite)
        {
        }

        public ParameterizedUiFactoryPrerequisite(Prerequisite<IUiFactory<IController, TParam>> factoryPrerequisite, Prerequisite<TParam> parameterPrerequisite)
        {
            Guard.ArgumentIsNotNull(factoryPrerequisite, "factoryPrerequisite");
            Guard.ArgumentIsNotNull(parameterPrerequisite, "parameterPrerequisite");

            _factoryPrerequisite = factoryPrerequisite;
            _parameterPrerequisite = parameterPrerequisite;
        }

        /// <summary>
        /// Typed as the object-parameter variant, so every TParam returns this same instance from
        /// ConvertToProviderKey.
        /// </summary>
        public static ParameterizedUiFactoryPrerequisite<object> ProviderKey => WellKnownUiPrerequisites.ParameterizedUiFactoryProviderKey;

        public Prerequisite<TParam> ParameterPrerequisite => _parameterPrerequisite;

        public Prerequisite<IUiFactory<IController, TParam>> FactoryPrerequisite => _factoryPrerequisite;

        protected override void AcceptCore(IMetadataVisitor visitor)
        {
            // Both parts are visited without null checks, since the constructor guards them.
            FactoryPrerequisite.Accept(visitor);
            _parameterPrerequisite.Accept(visitor);
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            return ProviderKey;
        }
    }
}
