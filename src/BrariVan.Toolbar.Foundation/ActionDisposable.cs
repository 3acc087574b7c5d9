/*
 * Wraps a delegate as an IDisposable, so each Dispose call runs the stored action again.
 */
using System;

namespace BrariVan.Toolbar.Foundation
{
    public class ActionDisposable : MarshalByRefObject, IDisposable
    {
        private readonly Action _action;

        public ActionDisposable(Action action)
        {
            _action = action;
        }

        public void Dispose()
        {
            _action();
        }
    }
}
