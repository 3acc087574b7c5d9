/*
 * An installer found by installation tools through RunInstaller. At install time it registers the
 * performance counters and event log sources located by Enterprise Library's reflection builders,
 * plus the default WMI management installer for this assembly.
 */
using System.ComponentModel;
using System.Configuration.Install;
using Microsoft.Practices.EnterpriseLibrary.Common.Instrumentation;
using System.Management.Instrumentation;
using DefaultManagementInstaller = System.Management.Instrumentation.DefaultManagementInstaller;

namespace BrariVan.Common.Instrumentation
{
    [RunInstaller(true)]
    public class InstrumentationInstaller : Microsoft.Practices.EnterpriseLibrary.Common.Configuration.Manageability.Installer
    {
        private IContainer components;

        public InstrumentationInstaller()
        {
            InitializeComponent();

            Installers.Add(new ReflectionInstaller<PerformanceCounterInstallerBuilder>());
            Installers.Add(new ReflectionInstaller<EventLogInstallerBuilder>());
            Installers.Add(new DefaultManagementInstaller());
        }

        /// <summary>
        /// Disposes the component container created in InitializeComponent before the base class
        /// cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
        }
    }
}
