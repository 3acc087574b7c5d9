/*
 * Creates a provider as type T, identified either by a type name or by a Type.
 */
using System;

namespace GarlaTro.Core
{
    public interface IProviderFactory
    {
        T Create<T>(string providerTypeName);
        T Create<T>(Type providerType);
    }
}
