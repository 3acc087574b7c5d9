/*
 * Permission keyed by an environment name that is upper-cased, so "mock" and "MOCK" give the same
 * key; ConvertToProviderKey maps every instance to one shared keyless ProviderKey.
 */
using System;
using System.ComponentModel;
using BrariVan.Common;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Application.Contracts
{
    [Serializable]
    [ImmutableObject(true)]
    public sealed class EnvironmentPermission : Permission<string>
    {
        public static readonly EnvironmentPermission ProviderKey = new EnvironmentPermission();

        public EnvironmentPermission(string key)
            : base(key.ToUpperInvariant())
        {
            Guard.ArgumentIsNotNull(key, nameof(key));
        }

        private EnvironmentPermission()
        {
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            return ProviderKey;
        }
    }
}
