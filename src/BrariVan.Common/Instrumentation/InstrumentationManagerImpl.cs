/*
 * Publishes and revokes objects as WMI instances through InstrumentationManager. After a failure
 * it switches itself off, and later calls return at once. The flag is volatile, so a failure seen
 * on one thread also stops calls on other threads.
 */
using System;
using System.Diagnostics;
using System.Management.Instrumentation;
using System.Security.Principal;
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using Common.Logging;
using BrariVan.Common.Properties;

namespace BrariVan.Common.Instrumentation
{
    [DebuggerStepThrough]
    internal class InstrumentationManagerImpl : IInstrumentationManager
    {
        private static readonly ILog Logger = LogManager.GetLogger("BrariVan.Common");
        /// <summary>
        /// Starts true and is only ever set to false; nothing resets it.
        /// </summary>
        private volatile bool _isInstrumentationAvaiable = true;

        public void Publish(object value)
        {
            if (!_isInstrumentationAvaiable || value == null)
            {
                return;
            }

            try
            {
                // With a debugger attached and no administrator role, publishing is disabled
                // without being attempted.
                if (Debugger.IsAttached && !new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
                {
                    _isInstrumentationAvaiable = false;
                    return;
                }

                InstrumentationManager.Publish(value);
            }
            catch (WmiProviderInstallationException)
            {
                _isInstrumentationAvaiable = false;
                Logger.Warn("Custom WMI provider is not installed, will skip");
            }
            catch (Exception ex)
            {
                _isInstrumentationAvaiable = false;
                Logger.Trace(Messages.InstrumentationIsNotAvailableLogMessage);

                // Handle applies the "Instrumentation" exception policy. A true result rethrows;
                // otherwise the error is swallowed and publishing stays off.
                if (ex.Handle("Instrumentation"))
                {
                    throw;
                }
            }
        }

        public void Revoke(object value)
        {
            if (!_isInstrumentationAvaiable || value == null)
            {
                return;
            }

            try
            {
                InstrumentationManager.Revoke(value);
            }
            catch (WmiProviderInstallationException)
            {
                _isInstrumentationAvaiable = false;
                Logger.Warn("Custom WMI provider is not installed, will skip");
            }
            catch (Exception ex)
            {
                // Unlike Publish, a general failure here leaves later calls enabled; only the
                // missing-provider case disables them.
                if (ex.Handle("Instrumentation"))
                {
                    throw;
                }
            }
        }
    }
}
