/*
 * Log4net forwarding appender that stores the current call stack, as text, in each event's
 * "callstack" property before passing the event on.
 */
namespace BrariVan.Magneto.MultiProcessHost
{
    using System.Diagnostics;

    using log4net.Appender;
    using log4net.Core;

    public class StackTraceCaptureAppender : ForwardingAppender
    {
        protected override void Append(LoggingEvent loggingEvent)
        {
            loggingEvent.Properties["callstack"] = new StackTrace().ToString();
            base.Append(loggingEvent);
        }
    }
}
