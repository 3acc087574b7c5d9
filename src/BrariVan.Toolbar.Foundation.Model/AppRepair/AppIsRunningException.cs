/*
 * Plain exception type in the app repair namespace. It has the standard message, inner-exception
 * and serialization constructors and carries no extra data.
 */
using System;
using System.Runtime.Serialization;

namespace BrariVan.Toolbar.Foundation.Model.AppRepair
{
    [Serializable]
    public class AppIsRunningException : Exception
    {
        public AppIsRunningException()
        {
        }

        public AppIsRunningException(string message)
            : base(message)
        {
        }

        public AppIsRunningException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected AppIsRunningException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}
