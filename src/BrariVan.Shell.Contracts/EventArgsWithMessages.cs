/*
 * Event arguments that let handlers append text messages to one list, which the raiser can read
 * back through Messages in the order they were added.
 */
using System;
using System.Collections.Generic;
using BrariVan.Common;

namespace BrariVan.Shell.Contracts
{
    public class EventArgsWithMessages : EventArgs
    {
        private readonly List<string> _messages = new List<string>();
        private readonly object _sync = new object();

        public IEnumerable<string> Messages
        {
            get
            {
                return _messages;
            }
        }

        public void AddMessage(string message)
        {
            Guard.ArgumentIsNotNull(message, "message");
            // List<T> is not safe for concurrent writes, so each Add is done under the private
            // lock in case handlers run on different threads.
            lock (_sync)
            {
                _messages.Add(message);
            }
        }
    }
}
