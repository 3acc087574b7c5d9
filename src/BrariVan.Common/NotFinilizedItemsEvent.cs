/*
 * Carries a read-only view of an object-to-string map, wrapping the given dictionary rather than
 * copying it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BrariVan.Common
{
  public class NotFinilizedItemsEvent
  {
    public NotFinilizedItemsEvent(IDictionary<object, string> objects)
    {
      Objects = new ReadOnlyDictionary<object, string>(objects);
    }
    public IDictionary<object, string> Objects { get; private set; }
  }
}
