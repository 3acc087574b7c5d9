/*
 * Adds resource dictionaries by URI and looks up a resource by key, typed as T.
 */
namespace BrariVan.Shell.Contracts {
  using System;

  public interface IResourcesHolder {
    void AddResource(Uri path);

    T FindResource<T>(object resourceKey);
  }
}
