/*
 * Describes an injected value of type T found by a string key with no options; the parameterless
 * constructor leaves the key null.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Common;

namespace BrariVan.Shell.Contracts.Prerequisites
{
    [Serializable]
    [DataContract(Name = "UiInjectionPrerequisite")]
    [ImmutableObject(true)]
    public sealed class UiInjectionPrerequisite<T> : KeyedPrerequisite<string, T>
    {
        public UiInjectionPrerequisite() : this(null)
        {
        }

        public UiInjectionPrerequisite(string key) : base(key, PrerequisiteOptions.None)
        {
        }

        protected override BasePrerequisite ConvertToProviderKey()
        {
            // Builds a new keyless object-typed instance on each call instead of caching one.
            return new UiInjectionPrerequisite<object>();
        }
    }
}
