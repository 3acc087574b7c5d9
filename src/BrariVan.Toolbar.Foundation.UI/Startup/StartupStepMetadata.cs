/*
 * Holds a startup step's ExecutionOrder, a settable integer with no range check.
 */
namespace BrariVan.Toolbar.Foundation.UI.Startup
{
    public class StartupStepMetaData
    {
        public int ExecutionOrder { get; set; }
    }
}
