/*
 * Runs in the started subprocess. It reads the wait handler name from the command line, opens the
 * named event the creator made and sets it, which releases the creator's wait. A missing name or
 * event is logged and ends the call quietly, so in a process no creator started the call has no
 * effect.
 */
using System;
using System.Threading;
using BrariVan.Toolbar.Foundation.CommandLine;
using Common.Logging;

namespace BrariVan.Toolbar.Foundation.Processes
{
    /// <summary>
    /// Subprocess side of ISubProcessCreator: sets the named wait handle passed on the command
    /// line as /WaitHandler=NAME. Without that argument (the process was not started by a
    /// creator) it does nothing.
    /// </summary>
    public class SubProcessInitializeMarker : ISubProcessInitializeMarker
    {
        private static readonly ILog Log = LogManager.GetLogger<SubProcessInitializeMarker>();

        private readonly string[] _commandLineArgs;

        /// <summary>
        /// Reads the real command line of this process; the other constructor takes the arguments
        /// directly.
        /// </summary>
        public SubProcessInitializeMarker()
            : this(Environment.GetCommandLineArgs())
        {
        }

        public SubProcessInitializeMarker(string[] commandLineArgs)
        {
            _commandLineArgs = commandLineArgs;
        }

        public void MarkAsInitialized()
        {
            var waitHandlerName = new CommandLineArgumentParser(string.Empty, _commandLineArgs)
                .GetCommandLineArgumentValue(SubProcessCreationConstants.WaitHandlerArgumentName);
            if (string.IsNullOrEmpty(waitHandlerName))
            {
                Log.Debug("No wait handler on the command line, nobody waits for the initialization");
                return;
            }

            // Surrounding quotes are removed so the name matches the event the creator made.
            waitHandlerName = waitHandlerName.Trim('"');
            EventWaitHandle waitHandle;
            // The event no longer exists once the creator has stopped waiting and disposed its
            // handle; then there is nothing to set.
            if (!EventWaitHandle.TryOpenExisting(waitHandlerName, out waitHandle))
            {
                Log.WarnFormat("Wait handler {0} does not exist, the creator no longer waits", waitHandlerName);
                return;
            }

            // Disposing closes only this process's handle to the event, after it has been set.
            using (waitHandle)
            {
                waitHandle.Set();
            }
            Log.InfoFormat("Marked as initialized through wait handler {0}", waitHandlerName);
        }
    }
}
