/*
 * Event arguments that hold the Guids of a closed tab's attached windows, stored as the sequence
 * passed in, with no null check.
 */
using System;
using System.Collections.Generic;

namespace BrariVan.Shell.Contracts
{
    public class TabClosedEventArgs : EventArgs
    {
        public TabClosedEventArgs(IEnumerable<Guid> attachedWindowIds)
        {
            AttachedWindowIds = attachedWindowIds;
        }

        public IEnumerable<Guid> AttachedWindowIds
        {
            get; private set;
        }
    }
}
