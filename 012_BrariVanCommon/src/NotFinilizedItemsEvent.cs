using System.Collections.Generic;
using BrariVan.Common.Collections;

namespace BrariVan.Common
{
  /// <summary>
  /// Carries objects that were never cleaned up, each mapped to a description string.
  /// </summary>
  public class NotFinilizedItemsEvent
  {
    public NotFinilizedItemsEvent(IDictionary<object, string> objects)
    {
      // Exposes a read-only view so handlers cannot change the reported set.
      Objects = objects.AsReadOnly();
    }
    public IDictionary<object, string> Objects { get; private set; }
  }
}
