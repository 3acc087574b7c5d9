using System;

namespace BrariVan.Common.ThreadDispatchers
{
    /// <summary>
    /// Provides common operations with dispatchers.
    /// </summary>
    public static class DispatcherUtilities
    {
        /// <summary>
        /// Creates the <see cref="DispatchInfo"/> instance.
        /// </summary>
        /// <typeparam name="TDispatcher">the type of dispatcher creating the info.</typeparam>
        /// <param name="description">the description</param>
        /// <returns>
        /// the dispatcher info instance.
        /// </returns>
        public static DispatchInfo CreateDispatchInfo<TDispatcher>(String description)
        {
            // Only the dispatcher type's Name is kept, not the Type itself.
            return new DispatchInfo(typeof(TDispatcher), description);
        }

        /// <summary>
        /// The class holding the information about dispatching action.
        /// </summary>
        public sealed class DispatchInfo
        {
            /// <summary>
            /// Created per dispatch before the action runs, and captured by the handler so a
            /// failure can be recorded against it.
            /// </summary>
            private readonly String _dispatcherType;
            private readonly String _description;

            /// <summary>
            /// Creates the instance of the <see cref="DispatchInfo"/> class.
            /// </summary>
            /// <param name="dispatcherType">the type of the dispatcher.</param>
            /// <param name="description">the description of dispatching action.</param>
            public DispatchInfo(Type dispatcherType, String description)
            {
                // Type.Name has no namespace, and a null dispatcherType throws here.
                _dispatcherType = dispatcherType.Name;
                _description = description;
            }

            /// <summary>
            /// Gets the description of the action to be dispatched.
            /// </summary>
            public String Description { get { return _description; } }

            /// <summary>
            /// Updates the information with the occured exception.
            /// </summary>
            /// <param name="ex">the exception details.</param>
            public void UpdateException(Exception ex)
            {
            }
        }
    }
}
