using System;

namespace BrariVan.Synapse.Exceptions
{
    /// <summary>
    /// Runs an action and hands any exception to a handler instead of throwing it.
    /// </summary>
    public static class SafeCall
    {
        public static void Invoke(Action action, Action<Exception> onError)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                onError(exception);
            }
        }

        /// <summary>
        /// The final action runs whether or not the action failed; its own exception goes to the handler too.
        /// </summary>
        public static void Invoke(Action action, Action finalAction, Action<Exception> onError)
        {
            try
            {
                Invoke(action, onError);
            }
            finally
            {
                Invoke(finalAction, onError);
            }
        }
    }
}
