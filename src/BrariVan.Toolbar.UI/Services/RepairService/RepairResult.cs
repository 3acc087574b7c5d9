/*
 * Repair outcomes: success, failure because the app is running, or technical error.
 */
namespace BrariVan.Toolbar.UI.Services.RepairService
{

    public enum RepairResult
    {
        Success,
        FailedAppIsRunning,
        TechnicalError
    }
}
