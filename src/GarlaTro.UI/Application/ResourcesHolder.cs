using GarlaTro.UI.Contracts.Application;

namespace GarlaTro.UI.Application
{
    using System;
    using System.Windows;
    using BrariVan.Common;
    using BrariVan.Shell.Contracts;

    /// <summary>
    /// The storage of UI-based resources
    /// </summary>
    internal sealed class ResourcesHolder : IResourcesHolder
    {
        /// <summary>
        /// The current <see cref="IApplicationProxy"/> instance.
        /// </summary>
        private readonly IApplicationProxy _application;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourcesHolder"/> class.
        /// </summary>
        /// <param name="application">
        /// The current <see cref="IApplicationProxy"/> instance.
        /// </param>
        public ResourcesHolder(IApplicationProxy application)
        {
            Guard.ArgumentIsNotNull(application, nameof(application));
            this._application = application;
        }

        /// <inheritdoc />
        public void AddResource(Uri path)
        {
            Guard.ArgumentIsNotNull(path, nameof(path));
            // Setting Source loads the dictionary before the thread check, so a failure to load
            // surfaces regardless of the calling thread.
            var resourceDictionary = new ResourceDictionary { Source = path };
            // Merging must happen on the application's thread. VerifyAccess throws otherwise,
            // before the resources are touched.
            this._application.VerifyAccess();
            this._application.Resources.MergedDictionaries.Add(resourceDictionary);
        }

        /// <inheritdoc />
        public T FindResource<T>(object resourceKey)
        {
            // TryFindResource returns null for a missing key, and the guard then reports the
            // missing key by name. A resource of the wrong type fails the OfType check instead of
            // the cast.
            object resource = this._application.TryFindResource(resourceKey);
            Guard.IsNotNull(resource, () => string.Format("There is no registered resource with key '{0}'", resourceKey));
            Guard.OfType<T>(resource);

            return (T)resource;
        }
    }
}
