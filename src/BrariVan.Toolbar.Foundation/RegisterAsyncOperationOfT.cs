using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation
{
    /// <summary>
    /// Handed to an event's handlers: a handler registers the asynchronous work, with its result,
    /// the raiser must await before it goes on.
    /// </summary>
    public delegate void RegisterAsyncOperation<T>(Func<Task<T>> operation);
}
