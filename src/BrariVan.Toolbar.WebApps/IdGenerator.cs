using System.Threading;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.WebApps
{
    [ManualRegistration]
    internal sealed class IdGenerator
    {
        private int _id;

        // Note that integer IDs are not reused.
        //    The chance of wrapping is low enough for the portable to not worry about.
        public int GetNextId()
        {
            // Interlocked keeps concurrent callers from getting the same ID; the first ID returned
            // is 1.
            return Interlocked.Increment(ref _id);
        }
    }
}
