/*
 * Tracks a set of running applications, guarding every access with a lock on that set so calls
 * from different threads don't interleave. The predicate overload removes the matching apps and
 * returns them.
 */
using BrariVan.Toolbar.Applications.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace BrariVan.Toolbar.Foundation.Model.UserInactivity
{
    public class InactiveApps
    {
        public IRunningApplication[] Remove(System.Func<IRunningApplication, bool> predicate)
        {
            IRunningApplication[] removedApps;
            lock (_apps)
            {
                // Collecting matches inside the same lock as the removal keeps the returned array
                // equal to what was removed, provided the predicate answers the same way both
                // times.
                removedApps = _apps.Where(predicate).ToArray();
                _apps.RemoveWhere(x => predicate(x));
            }

            return removedApps;
        }

        public void Add(IRunningApplication app)
        {
            lock (_apps)
            {
                _apps.Add(app);
            }
        }

        public void Remove(IRunningApplication app)
        {
            lock (_apps)
            {
                _apps.Remove(app);
            }
        }

        /// <summary>
        /// HashSet ignores duplicate adds.
        /// </summary>
        private readonly HashSet<IRunningApplication> _apps = new HashSet<IRunningApplication>();
    }
}
