/*
 * Describes a dependency on an ICommand keyed by another UI factory prerequisite, so the command
 * is tied to whatever factory that key names. Visitors pass through to the key, and all instances
 * share one provider key.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Input;
using GarlaTro.Contracts.Metadata;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Common;
using BrariVan.Shell.Contracts.Modularity;

namespace BrariVan.Shell.Contracts.Prerequisites
{
    [Serializable]
    [DataContract(Name = "UiFactoryCommandPrerequisite", Namespace = "autobahn")]
    public sealed class UiFactoryCommandPrerequisite : KeyedPrerequisite<Prerequisite<IUiFactory>, ICommand>
    {
        public static readonly KeyedPrerequisite<Prerequisite<IUiFactory>, ICommand> ProviderKey = new UiFactoryCommandPrerequisite();

        public UiFactoryCommandPrerequisite(Prerequisite<IUiFactory> prerequisite) : base(prerequisite)
        {
        }

        private UiFactoryCommandPrerequisite()
        {
        }

        protected override void AcceptCore(IMetadataVisitor visitor)
        {
            // The constructor does not guard the key, so Key may be null, and then nothing is
            // visited.
            if (Key != null) Key.Accept(visitor);
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            return ProviderKey;
        }
    }
}
