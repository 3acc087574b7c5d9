/*
 * Exception that carries a caller-supplied trace event type and stack trace text, reports that
 * text as its StackTrace, and carries both values through serialization.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace GarlaTro.Application.Error
{
    [Serializable]
    public class BindingException : Exception
    {
        private readonly string _stackTrace;
        private readonly TraceEventType _eventType;

        public BindingException(string message, TraceEventType eventType, string stackTrace)
            : base(message)
        {
            _eventType = eventType;
            _stackTrace = stackTrace;
        }

        protected BindingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            _stackTrace = info.GetString(StackTraceKey);
            _eventType = (TraceEventType)info.GetValue(EventTypeKey, typeof(TraceEventType));
        }

        /// <summary>
        /// Returns the string given to the constructor instead of the trace of where this exception
        /// was thrown, so it is null when null was passed.
        /// </summary>
        public override string StackTrace
        {
            get { return _stackTrace; }
        }

        public TraceEventType EventType
        {
            get { return _eventType; }
        }
      
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(StackTraceKey, _stackTrace, typeof(string));
            info.AddValue(EventTypeKey, _eventType, typeof(TraceEventType));
        }

        /// <summary>
        /// These key names are shared by GetObjectData and the deserializing constructor, so both
        /// must stay in step for serialized data to be read back.
        /// </summary>
        private const string EventTypeKey = "EventTypeKey";
        private const string StackTraceKey = "StackTraceKey";
    }
}
