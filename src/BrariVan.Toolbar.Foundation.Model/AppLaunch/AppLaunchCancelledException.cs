/*
 * Exception the launch path throws and reports as a cancelled launch, with the reason carried as
 * its message. It supports serialization through the protected constructor.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    [Serializable]
    public class AppLaunchCancelledException : Exception
    {
        public AppLaunchCancelledException()
        {
        }

        public AppLaunchCancelledException(string message)
            : base(message)
        {
        }

        public AppLaunchCancelledException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Used when an instance is deserialized; it passes the stored data to the base Exception.
        /// </summary>
        protected AppLaunchCancelledException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
