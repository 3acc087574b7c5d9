namespace BrariVan.Common
{
    using System;
    using System.Threading;

    /// <summary>
    /// A mechanism which holds a sequence of callback to represent an atomic action.
    /// </summary>
    public sealed class CallOnce
    {
        /// <summary>
        /// The action to perform on the first callback.
        /// </summary>
        private readonly Action _action;

        /// <summary>
        /// The indicator which holds whether the sequence has been entered.
        /// </summary>
        private int _alreadyCalled;

        /// <summary>
        /// Initializes a new instance of the <see cref="CallOnce" /> class.
        /// </summary>
        /// <param name="action">The action.</param>
        public CallOnce(Action action)
        {
            Guard.ArgumentIsNotNull(action, "action");

            _action = action;
        }

        /// <summary>
        /// Resets this this instance to its intial state.
        /// The next invocation of <see cref="Invoke"/> will perform the action.
        /// </summary>
        public void Reset()
        {
            // After this atomic store, the next Invoke runs the action again.
            Interlocked.Exchange(ref _alreadyCalled, 0);
        }

        /// <summary>
        /// Invokes the callback.
        /// The action will be performed on the first call, subsequential calls will immediately return.
        /// </summary>
        public void Invoke()
        {
            // Exchange reads and sets the flag in one step, so among concurrent callers only one
            // sees 0. The flag is set before the action runs, so an action that throws is not
            // retried until Reset.
            if (Interlocked.Exchange(ref _alreadyCalled, 1) != 0)
            {
                return;
            }

            _action();
        }
    }
}
