using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// Handed to the handlers of the toolbar context's lifecycle events: a handler registers the
    /// asynchronous work the raiser must await before it goes on.
    /// </summary>
    public delegate void RegisterAsyncOperation(Func<Task> operation);
}
