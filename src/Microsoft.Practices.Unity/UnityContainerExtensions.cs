namespace Microsoft.Practices.Unity
{
    using System.Diagnostics.CodeAnalysis;
    using BrariVan.Common;
    using BrariVan.Common.Unity;
    using GarlaTro.Contracts.Prerequisites;

    /// <summary>
    /// Extension methods for the <see cref="IUnityContainer"/>.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class UnityContainerExtensions
    {
        /// <summary>
        /// <para>
        /// Imports a type <paramref name="T" /> into the container.
        /// </para>
        /// <para>
        /// This allows for explicit registration of the types the container will contain, once imported, all
        /// other operations are fulfilled by the container recursively.
        /// </para>
        /// </summary>
        /// <typeparam name="T">The type of object the contain will import.</typeparam>
        /// <param name="container">The container to import the registration into.</param>
        public static void Import<T>(this IUnityContainer container)
        {
            // Checked here as well as in the overload, so a null container is reported before any
            // prerequisite is created.
            Guard.ArgumentIsNotNull(container, "container");

            // Wraps T in a new prerequisite and passes it to the overload below, so plain imports
            // and prerequisite imports register the same way.
            container.Import(new Prerequisite<T>());
        }

        /// <summary>
        /// <para>
        /// Imports a type <paramref name="T" /> into the container.
        /// </para>
        /// <para>
        /// This allows for explicit registration of the types the container will contain, once imported, all
        /// other operations are fulfilled by the container recursively.
        /// </para>
        /// </summary>
        /// <typeparam name="T">The type of object the contain will import.</typeparam>
        /// <param name="container">The container to import the registration into.</param>
        /// <param name="prerequisite">The import prerequisite for <typeparamref name="T"/>.</param>
        public static void Import<T>(this IUnityContainer container, Prerequisite<T> prerequisite)
        {
            Guard.ArgumentIsNotNull(container, "container");
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            // T is used as both the registered type and the implementing type.
            container.Import<T, T>(prerequisite);
        }

        /// <summary>
        /// <para>
        /// Imports a type <paramref name="T" /> into the container.
        /// </para>
        /// <para>
        /// This allows for explicit registration of the types the container will contain, once imported, all
        /// other operations are fulfilled by the container recursively.
        /// </para>
        /// </summary>
        /// <typeparam name="T">The type of object the contain will import.</typeparam>
        /// <param name="container">The container to import the registration into.</param>
        /// <param name="prerequisite">The import prerequisite for <typeparamref name="T"/>.</param>
        public static void Import<T>(this IUnityContainer container, KeyedPrerequisite<string, T> prerequisite)
        {
            Guard.ArgumentIsNotNull(container, "container");
            Guard.ArgumentIsNotNull(prerequisite, "prerequisite");

            var factory = new ImportFactory<T>(prerequisite);
            // The key becomes the Unity registration name, so one type can be imported several
            // times under different keys. A null lifetime manager keeps Unity's default lifetime,
            // which creates a new instance on each resolve. The factory is applied as an injection
            // member.
            container.RegisterType(prerequisite.PrerequisiteType, prerequisite.PrerequisiteType, prerequisite.Key, null, factory);
        }
    }
}
