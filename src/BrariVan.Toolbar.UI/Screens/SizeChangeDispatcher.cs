/*
 * Holds size-change callbacks in a queue until AllowSizeChanges is called, then runs them in the
 * order they were scheduled. After that, each new callback runs at once on the caller's thread.
 */
using System;
using System.Collections.Generic;

namespace BrariVan.Toolbar.UI.Screens
{
    internal class SizeChangeDispatcher : ISizeChangeDispatcher
    {
        private readonly List<Action> _sizeChangeActions;
        private bool _allowSizeChanges;

        public SizeChangeDispatcher()
        {
            _sizeChangeActions = new List<Action>();
        }

        public void ScheduleSizeChangeAction(Action updateAction)
        {
            if (_allowSizeChanges)
            {
                updateAction.Invoke();
            }
            else
            {
                _sizeChangeActions.Add(updateAction);
            }
        }

        public void AllowSizeChanges()
        {
            _allowSizeChanges = true;
            // The flag is set before this loop. A callback that schedules another one therefore
            // runs it immediately rather than adding to the list while it is being enumerated.
            foreach (Action action in _sizeChangeActions)
            {
                action.Invoke();
            }
            _sizeChangeActions.Clear();
        }
    }
}
