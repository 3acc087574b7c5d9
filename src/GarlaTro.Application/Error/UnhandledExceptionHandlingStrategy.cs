/*
 * Last-resort handling for exceptions: a MutedException is only logged as a warning, while any
 * other exception is logged as an error, shown to the user in a blocking message box with its
 * message and stack trace, and then ends the process by killing it.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Threading;
using Common.Logging;

namespace GarlaTro.Application.Error
{
    public sealed class UnhandledExceptionHandlingStrategy : BaseExceptionHandlingStrategy
    {
        private static readonly ILog Logger = LogManager.GetLogger<UnhandledExceptionHandlingStrategy>();

        protected override bool ProcessException(Exception exception)
        {
            var mutedException = exception as MutedException;
            if (mutedException != null)
            {
                Logger.Warn("MutedException is caught", exception);
                return true;
            }

            Logger.Error("Unhandled exception", exception);

            ShowSimpleMessageBox(exception);

            TerminateApplication(exception);

            return true;
        }

        private static void TerminateApplication(Exception error)
        {
            Logger.InfoFormat("Application is going to shutdown due to exception event {0} {1}", error.Message, error);
            // Kill ends the process at once, so no later code, finally blocks or shutdown handlers
            // run after this line.
            Process.GetCurrentProcess().Kill();
        }

        private static void ShowSimpleMessageBox(Exception exception)
        {
            Logger.InfoFormat("Exception publisher showing message box for {0}", exception.Message);

            try
            {
                // The dialog runs on its own background thread and Join waits for it, so the kill
                // that follows happens only after the user closes the box or showing it fails.
                var thread = new Thread(ShowMessageBox) { IsBackground = true };
                thread.Start(exception);
                thread.Join();
            }
            catch (Exception error)
            {
                Logger.Error("Error on message show", error);
            }
        }

        private static void ShowMessageBox(object state)
        {
            var exception = (Exception)state;
            MessageBox.Show(exception.Message + Environment.NewLine + Environment.NewLine + exception.StackTrace, "Error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            Logger.Info("Exception publisher successfully showed non-friendly user message dialog.");
        }
    }
}
