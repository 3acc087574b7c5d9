/*
 * Static entry points that start a fluent chain; each call returns a new, independent builder.
 * Which one to use depends on whether a provider, an interface-to-implementation registration, a
 * self-registered type or an untyped prerequisite is being set up.
 */
using BrariVan.Common;
using GarlaTro.Contracts.Builders;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Contracts
{
    public static class PrerequisiteBuilders
    {
        public static RegistrationProviderBuilder<TProvider> WithPrerequisiteProvider<TProvider>()
            => new (); 

        public static PrerequisiteProviderBuilder WithPrerequisiteProvider()
            => new ();

        public static RegistrationBuilder<TInterface,TImplementation> WithPrerequisite<TInterface, TImplementation>() 
            where TImplementation: TInterface
            => new ();

        /// <summary>
        /// Registers the type under itself, equivalent to WithPrerequisite&lt;TImplementation,
        /// TImplementation&gt;().
        /// </summary>
        public static RegistrationBuilder<TImplementation, TImplementation> WithPrerequisite<TImplementation>()
            => new();

        public static PrerequisiteBuilder WithPrerequisite()
            => new ();
    }
}
