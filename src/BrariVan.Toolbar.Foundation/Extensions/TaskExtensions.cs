using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.Extensions
{
    public static class TaskExtensions
    {
        /// <summary>
        /// A task that completes when all of the tasks have completed.
        /// </summary>
        public static Task WhenAll(this IEnumerable<Task> tasks)
        {
            return Task.WhenAll(tasks.ToArray());
        }
    }
}
