/*
 * Names an image resource by key, optionally together with the ResourceDictionary that holds it.
 * The two-argument constructor requires both. The one-argument constructor leaves
 * ResourceDictionarySource null. Neither value can change after construction.
 */
using System.Windows;
using BrariVan.Common;

namespace BrariVan.Shell.Contracts
{
    public sealed class ImageDescriptor
    {
        /// <summary>
        /// Null only when the one-argument constructor was used.
        /// </summary>
        private readonly ResourceDictionary _resourceDictionarySource;
        /// <summary>
        /// Typed as object so that any resource key, not only a string, can be used; both
        /// constructors reject null.
        /// </summary>
        private readonly object _resourceName;

        public ImageDescriptor(ResourceDictionary resourceDictionarySource, object resourceName)
        {
            Guard.ArgumentIsNotNull(resourceDictionarySource, "resourceDictionarySource");
            Guard.ArgumentIsNotNull(resourceName, "resourceName");
            _resourceDictionarySource = resourceDictionarySource;
            _resourceName = resourceName;
        }

        public ImageDescriptor(object resourceName)
        {
            Guard.ArgumentIsNotNull(resourceName, "resourceName");
            _resourceName = resourceName;
        }

        public ResourceDictionary ResourceDictionarySource
        {
            get
            {
                return _resourceDictionarySource;
            }
        }

        public object ResourceName
        {
            get
            {
                return _resourceName;
            }
        }
    }
}
